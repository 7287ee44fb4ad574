using System.IO;

namespace Homebrewery.Tests;

internal static partial class TestPacks
{
    /// <summary>The shop's test source: a pack named apart from its shop name, with 34 trade goods whose sort index runs against their names.</summary>
    static partial void Components(string root)
    {
        string pack = PackFolder(root, "ComponentTests");
        Write(Path.Combine(pack, "HB_Info.json"), "{\"Name\": \"Component-Tests\", \"ShopName\": \"Component Test Shop\"}");
        for (int i = 0; i < 34; i++)
        {
            string item = Path.Combine(pack, "TradeItem", $"Token{i:00}");
            Write(Path.Combine(item, "param.txthb"), $"{{\"_itemName\": \"Token {i:00}\", \"sortindex\": {33 - i}}}");
            Write(Path.Combine(item, "icon.png"), Png(4, 4, 0, 128, 255));
        }
    }
}
