using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Homebrewery.Code;

internal static class DataExtractor
{
    /// <summary>
    /// Text list of the vanilla assets loaded at startup: a header per section, then one name a line.
    /// </summary>
    internal static readonly StringBuilder _loadedAssetsList = new();

    /// <summary>
    /// Logs every cached scriptable item, one "name (type)" a line.
    /// </summary>
    internal static void DumpAllScriptables()
    {
        foreach (ScriptableItem item in HB.GM._cachedScriptableItems.Values)
            HB.Log($"{item.name} ({item.GetType().Name})", 1);
    }

    /// <summary>
    /// The highest bonus of each stat over all cached equipment, one "stat: value" a line.
    /// </summary>
    internal static string MaximumStats()
    {
        ScriptableEquipment[] gear = HB.GM._cachedScriptableItems.Values.OfType<ScriptableEquipment>().ToArray();
        StringBuilder text = new();
        foreach (FieldInfo stat in typeof(StatStruct).GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (stat.FieldType == typeof(int))
                text.AppendLine($"{stat.Name}: {gear.Select(e => (int)stat.GetValue(e._bonusStatArray)!).DefaultIfEmpty(0).Max()}");
        return text.ToString();
    }

    /// <summary>
    /// The curve's value at each whole number from 0 to the given end, one "x: value" a line.
    /// </summary>
    internal static string CurveProbe(AnimationCurve curve, int end)
    {
        StringBuilder text = new();
        for (int x = 0; x <= end; x++)
            text.AppendLine($"{x}: {curve.Evaluate(x)}");
        return text.ToString();
    }
}
