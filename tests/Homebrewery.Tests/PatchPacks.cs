/*
 * Writes the pack folder that the patch tests load: an info file naming the pack, nine short sound
 * files, and one param.txt per item under its type folder, with a few images next to them. Each
 * value written here is one a test in PatchTests reads back, so changing a number or a sound name
 * means changing the matching assertion.
 */
using System.IO;

namespace Homebrewery.Tests;

/// <summary>The pack the patch tests use: a helm with a marked-up name, a weapon with sounds and trail colours, a shield with a stowed look, a consumable turning into a trade item.</summary>
internal static partial class TestPacks
{
    /// <summary>
    /// Items of this pack get internal names of the form "display-PatchTest-…", which is what
    /// PatchTests.Item searches for.
    /// </summary>
    internal const string PatchPack = "PatchTest";

    static partial void Patches(string root)
    {
        string pack = PackFolder(root, "PatchTestPack");
        Write(Path.Combine(pack, "HB_Info.json"), $"{{\"Name\":\"{PatchPack}\"}}");
        // Each sound is referenced by a param file as "#local#-SFX-name", and the played clip is
        // then named "PatchTest-SFX-name", the name PatchTests.Heard waits for.
        foreach (string sound in new[] { "draw", "stow", "swing", "hit", "idle", "charging", "startcharge", "chargeattack", "eat" }) Write(Path.Combine(pack, "SFX", sound + ".mp3"), Mp3(2));
        // The bold markup and the hair flag let the tests check that shown names keep "Test Cap"
        // and that wearing the cap hides the hair.
        Write(Path.Combine(pack, "Helm", "TestCap", "param.txt"), "{\"_itemName\":\"<b>Test</b> Cap\",\"_canDyeArmor\":true,\"_hideHair\":true}");
        // The drop time of 5 is the timer the dropped-item test expects, the start-charge volume
        // of 0.5 is checked on the played sound, and the two trail colours come back as pure green
        // and blue.
        Write(Path.Combine(pack, "Weapon", "TestBlade", "param.txt"), "{\"_itemName\":\"Test Blade\",\"weaponType\":\"Blade\",\"dropitemtime\":5,"
            + "\"_drawSound\":\"#local#-SFX-draw\",\"_stowSound\":\"#local#-SFX-stow\",\"_swingSound\":\"#local#-SFX-swing\",\"_hitSound\":\"#local#-SFX-hit\","
            + "\"_idleSound\":\"#local#-SFX-idle\",\"_chargingSound\":\"#local#-SFX-charging\",\"_startChargeSound\":\"#local#-SFX-startcharge\","
            + "\"_chargeAttackSound\":\"#local#-SFX-chargeattack\",\"_startChargeSoundVolume\":0.5,\"_trailColor1\":\"#00FF00\",\"_trailColor2\":\"#0000FF\"}");
        Write(Path.Combine(pack, "Shield", "TestShield", "param.txt"), "{\"_itemName\":\"Test Shield\"}");
        Write(Path.Combine(pack, "Shield", "TestShield", "shieldstowed.png"), Png(4, 4, 0, 0, 255));
        // Eating must add 2 food, take 5 health, speed the player up for the condition and give
        // one Test Wrapper, the item named after the dash.
        Write(Path.Combine(pack, "Consumable", "TestSnack", "param.txt"), "{\"_itemName\":\"Test Snack\",\"food\":2,\"damage\":5,\"usesound\":\"#local#-SFX-eat\","
            + "\"cond1name\":\"SPEED\",\"cond1duration\":3,\"_onUseTurnsInto\":\"Test Wrapper-#local#-TradeItem-TestWrapper\"}");
        Write(Path.Combine(pack, "TradeItem", "TestWrapper", "param.txt"), "{\"_itemName\":\"Test Wrapper\"}");
        Write(Path.Combine(pack, "TradeItem", "TestGem", "param.txt"), "{\"_itemName\":\"Test Gem\"}");
        // The 8 by 8 icon is what the item-list test waits for, and its pixels must have no red.
        Write(Path.Combine(pack, "TradeItem", "TestGem", "icon.png"), Png(8, 8, 0, 255, 0));
        Write(Path.Combine(pack, "Weapon", "TestBlade", "weaponstowed.png"), Png(4, 4, 255, 0, 0));
    }
}
