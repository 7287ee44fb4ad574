/*
 * Holds the per-race proportion and colour limits and applies them to character appearance
 * profiles. When the component wakes it creates the main and jiggle config files and attaches
 * MainConfig and JigglerCfg to the HB game object. It then writes two limit files per race, one
 * for "your" characters and one for "others", and binds a min and max entry for every slider with
 * defaults from a built-in table. The static ClampLimits then reads those bound entries to pull
 * each profile field into its range. The clamps only work after Awake has filled the bind
 * dictionaries.
 */
using Homebrewery.Code.Enums;
using BepInEx;
using BepInEx.Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Homebrewery.Code.Config
{
    /// <summary>
    /// Unity component whose Awake fills shared static state. The clamp helpers are static, so
    /// callers reach them without a reference to the component instance.
    /// </summary>
    internal sealed class ConfigManager : MonoBehaviour
	{
		/// <summary>
		/// Set to the instance in Awake; stays null until the component has been added and woken.
		/// </summary>
		internal static ConfigManager _current = null;

		/// <summary>
		/// Main and jiggle config files, both created in Awake before their matching components are
		/// added.
		/// </summary>
		internal static ConfigFile _mainCfg = null;
		internal static ConfigFile _jiggleCfg = null;

		/// <summary>
		/// One file per race for each limit set, keyed by race so the two sets stay in separate
		/// files on disk.
		/// </summary>
		private static readonly Dictionary<RaceType, ConfigFile> _yourLimitsFiles = [];
		private static readonly Dictionary<RaceType, ConfigFile> _othersLimitsFiles = [];

		/// <summary>
		/// Indexed race, then slider, then Min or Max, for example
		/// _yourLimitsBinds[RaceType.Imp][CondType.Arms][MinMax.Max]. Each entry is filled in Awake
		/// and read by GetLimitValue. The "others" dictionary has the same shape but points at the
		/// OthersLimits files.
		/// </summary>
		internal static Dictionary<RaceType, Dictionary<CondType, Dictionary<MinMax, ConfigEntry<float>>>> _yourLimitsBinds = [];
		internal static Dictionary<RaceType, Dictionary<CondType, Dictionary<MinMax, ConfigEntry<float>>>> _othersLimitsBinds = [];

		/// <summary>
		/// Default min and max for every race and slider; these are the values written when an
		/// entry is first bound. The table's race keys decide which races get limit files, because
		/// Awake loops over them. Each race must list every CondType that Awake binds, or the
		/// default lookup there throws KeyNotFoundException. The body sliders use signed ranges
		/// such as -100 to 300. Scale-like sliders start above zero, and hue runs 0 to 360.
		/// </summary>
		private static readonly Dictionary<RaceType, Dictionary<CondType, Dictionary<MinMax, float>>> _defaultLimitsValues = new()
		{
			{
				RaceType.Byrdle,
				new Dictionary<CondType, Dictionary<MinMax, float>>
				{
					{ CondType.Boobs, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 300 } } },
					{ CondType.Butt, 			new Dictionary<MinMax, float> { {MinMax.Min, -150}, 	{MinMax.Max, 200 } } },
					{ CondType.Belly, 			new Dictionary<MinMax, float> { {MinMax.Min, -75}, 		{MinMax.Max, 250 } } },
					{ CondType.Arms, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 250} } },
					{ CondType.Torso, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 200} } },
					{ CondType.Muzzle, 			new Dictionary<MinMax, float> { {MinMax.Min, -20}, 		{MinMax.Max, 160 } } },
					{ CondType.Height, 			new Dictionary<MinMax, float> { {MinMax.Min, .1f},		{MinMax.Max,   7 } } },
					{ CondType.Width, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.Head, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max, 3.5f } } },
					{ CondType.Voice, 			new Dictionary<MinMax, float> { {MinMax.Min, .25f}, 	{MinMax.Max,   4 } } },
					{ CondType.Depth, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.BodyHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.BodySaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f},		{MinMax.Max,   2 } } },
					{ CondType.BodyBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.08f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.BodyContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .6f}, 	{MinMax.Max, 1.05f } } },
					{ CondType.HairHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.HairSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.HairBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.08f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.HairContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .6f}, 	{MinMax.Max, 1.05f } } },
					{ CondType.MiscHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.MiscSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.MiscBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.08f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.MiscContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .6f}, 	{MinMax.Max, 1.05f } } },
				}
			},
			{
				RaceType.Chang,
				new Dictionary<CondType, Dictionary<MinMax, float>>
				{
					{ CondType.Boobs, 			new Dictionary<MinMax, float> { {MinMax.Min, -70}, 		{MinMax.Max, 400 } } },
					{ CondType.Butt, 			new Dictionary<MinMax, float> { {MinMax.Min, -120}, 	{MinMax.Max, 300 } } },
					{ CondType.Belly, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 250 } } },
					{ CondType.Arms, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 250} } },
					{ CondType.Torso, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 170} } },
					{ CondType.Muzzle, 			new Dictionary<MinMax, float> { {MinMax.Min, -35}, 		{MinMax.Max, 200 } } },
					{ CondType.Height, 			new Dictionary<MinMax, float> { {MinMax.Min, .1f},		{MinMax.Max,   7 } } },
					{ CondType.Width, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.Head, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max, 3.5f } } },
					{ CondType.Voice, 			new Dictionary<MinMax, float> { {MinMax.Min, .25f}, 	{MinMax.Max,   4 } } },
					{ CondType.Depth, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.BodyHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.BodySaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f},		{MinMax.Max,   2 } } },
					{ CondType.BodyBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min, -.2f}, 	{MinMax.Max,.07f } } },
					{ CondType.BodyContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,  1 } } },
					{ CondType.HairHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.HairSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.HairBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min, -.2f}, 	{MinMax.Max,.07f } } },
					{ CondType.HairContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,  1 } } },
					{ CondType.MiscHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.MiscSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.MiscBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min, -.2f}, 	{MinMax.Max,.07f } } },
					{ CondType.MiscContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,  1 } } },
				}
			},
			{
				RaceType.Imp,
				new Dictionary<CondType, Dictionary<MinMax, float>>
				{
					{ CondType.Boobs, 			new Dictionary<MinMax, float> { {MinMax.Min, -80}, 		{MinMax.Max, 400 } } },
					{ CondType.Butt, 			new Dictionary<MinMax, float> { {MinMax.Min, -120}, 	{MinMax.Max, 200 } } },
					{ CondType.Belly, 			new Dictionary<MinMax, float> { {MinMax.Min, -75}, 		{MinMax.Max, 300 } } },
					{ CondType.Arms, 			new Dictionary<MinMax, float> { {MinMax.Min, -50}, 		{MinMax.Max, 175} } },
					{ CondType.Torso, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 200 } } },
					{ CondType.Muzzle, 			new Dictionary<MinMax, float> { {MinMax.Min, -50}, 		{MinMax.Max, 120 } } },
					{ CondType.Height, 			new Dictionary<MinMax, float> { {MinMax.Min, .1f},		{MinMax.Max,   7 } } },
					{ CondType.Width, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.Head, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max, 3.5f } } },
					{ CondType.Voice, 			new Dictionary<MinMax, float> { {MinMax.Min, .25f}, 	{MinMax.Max,   4 } } },
					{ CondType.Depth, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.BodyHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.BodySaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f},		{MinMax.Max,   2 } } },
					{ CondType.BodyBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.BodyContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.HairHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.HairSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.HairBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.HairContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.MiscHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.MiscSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.MiscBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.MiscContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
				}
			},
			{
				RaceType.Kubold,
				new Dictionary<CondType, Dictionary<MinMax, float>>
				{
					{ CondType.Boobs, 			new Dictionary<MinMax, float> { {MinMax.Min, -50}, 		{MinMax.Max, 400 } } },
					{ CondType.Butt, 			new Dictionary<MinMax, float> { {MinMax.Min, -175}, 	{MinMax.Max, 200 } } },
					{ CondType.Belly, 			new Dictionary<MinMax, float> { {MinMax.Min, -60}, 		{MinMax.Max, 300 } } },
					{ CondType.Arms, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 200} } },
					{ CondType.Torso, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 150} } },
					{ CondType.Muzzle, 			new Dictionary<MinMax, float> { {MinMax.Min, -30}, 		{MinMax.Max, 300 } } },
					{ CondType.Height, 			new Dictionary<MinMax, float> { {MinMax.Min, .1f},		{MinMax.Max,   7 } } },
					{ CondType.Width, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.Head, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max, 3.5f } } },
					{ CondType.Voice, 			new Dictionary<MinMax, float> { {MinMax.Min, .25f}, 	{MinMax.Max,   4 } } },
					{ CondType.Depth, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.BodyHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.BodySaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f},		{MinMax.Max,   2 } } },
					{ CondType.BodyBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.15f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.BodyContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.HairHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.HairSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.HairBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.15f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.HairContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.MiscHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.MiscSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.MiscBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.15f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.MiscContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
				}
			},
			{
				RaceType.Poon,
				new Dictionary<CondType, Dictionary<MinMax, float>>
				{
					{ CondType.Boobs, 			new Dictionary<MinMax, float> { {MinMax.Min, -60}, 		{MinMax.Max, 365 } } },
					{ CondType.Butt, 			new Dictionary<MinMax, float> { {MinMax.Min, -130}, 	{MinMax.Max, 200 } } },
					{ CondType.Belly, 			new Dictionary<MinMax, float> { {MinMax.Min, -60}, 		{MinMax.Max, 175 } } },
					{ CondType.Arms, 			new Dictionary<MinMax, float> { {MinMax.Min, -50}, 		{MinMax.Max, 175} } },
					{ CondType.Torso, 			new Dictionary<MinMax, float> { {MinMax.Min, -100}, 	{MinMax.Max, 150} } },
					{ CondType.Muzzle, 			new Dictionary<MinMax, float> { {MinMax.Min, -70}, 		{MinMax.Max, 200 } } },
					{ CondType.Height, 			new Dictionary<MinMax, float> { {MinMax.Min, .1f},		{MinMax.Max,   7 } } },
					{ CondType.Width, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.Head, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max, 3.5f } } },
					{ CondType.Voice, 			new Dictionary<MinMax, float> { {MinMax.Min, .25f}, 	{MinMax.Max,   4 } } },
					{ CondType.Depth, 			new Dictionary<MinMax, float> { {MinMax.Min,  .1f}, 	{MinMax.Max,   7 } } },
					{ CondType.BodyHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.BodySaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f},		{MinMax.Max,   2 } } },
					{ CondType.BodyBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.BodyContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.HairHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.HairSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.HairBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.HairContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
					{ CondType.MiscHue, 		new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max, 360 } } },
					{ CondType.MiscSaturation, 	new Dictionary<MinMax, float> { {MinMax.Min,   0f}, 	{MinMax.Max,   2 } } },
					{ CondType.MiscBrightness, 	new Dictionary<MinMax, float> { {MinMax.Min,-.35f}, 	{MinMax.Max, 0.1f } } },
					{ CondType.MiscContrast, 	new Dictionary<MinMax, float> { {MinMax.Min, .75f}, 	{MinMax.Max,1.45f } } },
				}
			}
		};

		/// <summary>
		/// Returns the current value of the bound entry, so it reflects whatever the config file
		/// holds rather than the table default. A race with no bound entries, or a call made before
		/// Awake, makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private static float GetLimitValue(bool trueIfYour, RaceType race, CondType slider, MinMax minmax)
		{
			// A false flag picks the OthersLimits set; true picks the YourLimits set.
			if (!trueIfYour) { return _othersLimitsBinds[race][slider][minmax].Value; }
			return _yourLimitsBinds[race][slider][minmax].Value;
		}

		/// <summary>
		/// Clamps one value to the chosen set's range for a race and slider. With the Byrdle Boobs
		/// defaults of -100 and 300, an input of 350 comes back as 300, -120 comes back as -100,
		/// and 50 is left as is.
		/// </summary>
		private static float ClampLimits(bool trueIfYour, RaceType race, CondType slider, float value)
		{
			// Min and Max are read fresh on every call, so edits to the bound entries take effect
			// the next time a profile is clamped.
			return Mathf.Clamp(
				value,
				GetLimitValue(trueIfYour, race, slider, MinMax.Min),
				GetLimitValue(trueIfYour, race, slider, MinMax.Max)
			);
		}

		/// <summary>
		/// Assigns every listed appearance field on the profile from its clamped value and returns
		/// the same profile. The flag chooses between the YourLimits and OthersLimits sets for the
		/// given race. The race must be one of the keys in the defaults table.
		/// </summary>
		internal static PlayerAppearance_Profile ClampLimits(bool useYourLimits, RaceType race, PlayerAppearance_Profile profile)
		{
			// The skin, hair and misc colour groups each clamp hue, saturation, brightness and
			// contrast against their own slider entries. This lets each group be limited
			// separately even though the defaults are equal.
			profile._setSkinColorProfile._hue 			= ClampLimits(useYourLimits, race, CondType.BodyHue, 			profile._setSkinColorProfile._hue);
			profile._setSkinColorProfile._saturation 	= ClampLimits(useYourLimits, race, CondType.BodySaturation, 	profile._setSkinColorProfile._saturation);
			profile._setSkinColorProfile._brightness 	= ClampLimits(useYourLimits, race, CondType.BodyBrightness, 	profile._setSkinColorProfile._brightness);
			profile._setSkinColorProfile._contrast 		= ClampLimits(useYourLimits, race, CondType.BodyContrast, 		profile._setSkinColorProfile._contrast);

			profile._hairColorProfile._hue 				= ClampLimits(useYourLimits, race, CondType.HairHue, 			profile._hairColorProfile._hue);
			profile._hairColorProfile._saturation 		= ClampLimits(useYourLimits, race, CondType.HairSaturation, 	profile._hairColorProfile._saturation);
			profile._hairColorProfile._brightness 		= ClampLimits(useYourLimits, race, CondType.HairBrightness, 	profile._hairColorProfile._brightness);
			profile._hairColorProfile._contrast 		= ClampLimits(useYourLimits, race, CondType.HairContrast, 		profile._hairColorProfile._contrast);

			profile._miscColorProfile._hue 				= ClampLimits(useYourLimits, race, CondType.MiscHue, 			profile._miscColorProfile._hue);
			profile._miscColorProfile._saturation 		= ClampLimits(useYourLimits, race, CondType.MiscSaturation, 	profile._miscColorProfile._saturation);
			profile._miscColorProfile._brightness 		= ClampLimits(useYourLimits, race, CondType.MiscBrightness, 	profile._miscColorProfile._brightness);
			profile._miscColorProfile._contrast 		= ClampLimits(useYourLimits, race, CondType.MiscContrast, 		profile._miscColorProfile._contrast);


			// Head width, muzzle, height and width are clamped the same way, each against its own
			// slider.
			profile._headWidth 		= ClampLimits(useYourLimits, race, CondType.Head, 	profile._headWidth);
			profile._muzzleWeight 	= ClampLimits(useYourLimits, race, CondType.Muzzle, profile._muzzleWeight);
			profile._heightWeight 	= ClampLimits(useYourLimits, race, CondType.Height, profile._heightWeight);
			profile._widthWeight 	= ClampLimits(useYourLimits, race, CondType.Width, 	profile._widthWeight);

			// Torso and boob weights are mutually exclusive. With _displayBoobs true the torso
			// weight is forced to 0 and only boobs are clamped. With it false, boobs are forced to
			// 0 and torso is clamped. A profile with boobWeight 200 and _displayBoobs false
			// therefore ends with boobWeight 0.
			profile._torsoWeight 	= profile._displayBoobs ? 0f : ClampLimits(useYourLimits, race, CondType.Torso, 	profile._torsoWeight);
			profile._boobWeight 	= profile._displayBoobs ? ClampLimits(useYourLimits, race, CondType.Boobs, 	profile._boobWeight) : 0f;
			profile._armWeight 		= ClampLimits(useYourLimits, race, CondType.Arms, 	profile._armWeight);
			profile._bellyWeight 	= ClampLimits(useYourLimits, race, CondType.Belly, 	profile._bellyWeight);
			profile._bottomWeight 	= ClampLimits(useYourLimits, race, CondType.Butt, 	profile._bottomWeight);
			profile._voicePitch 	= ClampLimits(useYourLimits, race, CondType.Voice, 	profile._voicePitch);

			// The profile is returned so callers can assign the result directly.
			return profile;
		}



		/// <summary>
		/// Builds all config state; the clamp methods depend on the dictionaries this fills.
		/// </summary>
		private void Awake()
		{
			// Publishes the instance before anything else runs.
			_current = this;

			// The file is assigned before MainConfig is added because Unity's AddComponent runs
			// the new component's Awake immediately. Anything that component reads from _mainCfg
			// is therefore already set. The true argument makes BepInEx save the file as soon as
			// it is constructed.
			_mainCfg = new ConfigFile(PathUtils.LongCombine(HB._configHomebrewery.FullName, "Homebrewery.cfg"), true);
			MainConfig._current = HB._homebreweryGameObject.AddComponent<MainConfig>();

			// Reads the two MainConfig settings right after the component is added. When the range
			// override is on but clamping is off, it only logs a message and changes no values.
			if(MainConfig._current._sliderRangeOverride.Value && !MainConfig._current._clampPlayerProportions.Value) 
			{
				HB.Log("SliderRangeOverride is set to true, but ClampPlayerProportions is false! If you have another mod that bypasses proportions limits then this is probably fine, but if not, the vanilla proportions limits will still apply! Set ClampPlayerProportions to true for HB to override the vanilla limits with the expanded values from the OthersLimits cfg files.", 3);
			} 

			// Same order as the main config: create the file first, then add the component that
			// uses it.
			_jiggleCfg = new ConfigFile(PathUtils.LongCombine(HB._configHomebrewery.FullName, "JiggleSettings.cfg"), true);
			JigglerCfg._current = HB._homebreweryGameObject.AddComponent<JigglerCfg>();

			// Sliders that get limit entries, in the order used to pair them with condNames by
			// index.
			CondType[] new_limits =
			[
				CondType.Boobs,
				CondType.Butt,
				CondType.Belly,
				CondType.Arms,
				CondType.Torso,
				CondType.Muzzle,
				CondType.Height,
				CondType.Width,
				CondType.Head,
				CondType.Voice,
				CondType.Depth,
				CondType.BodyHue,
				CondType.BodySaturation,
				CondType.BodyBrightness,
				CondType.BodyContrast,
				CondType.HairHue,
				CondType.HairSaturation,
				CondType.HairBrightness,
				CondType.HairContrast,
				CondType.MiscHue,
				CondType.MiscSaturation,
				CondType.MiscBrightness,
				CondType.MiscContrast,
			];
			// Config section name for each entry in new_limits at the same index, so both arrays
			// must keep the same length and order. The four colour sliders of a group share one
			// section name. Their entries then appear under a single section such as "Body Color",
			// with distinct keys like BodyHueMin and BodySaturationMax.
			string[] condNames =
			[
				"Boobs",
				"Butt",
				"Belly",
				"Arms",
				"Torso",
				"Muzzle",
				"Character Height",
				"Character Width",
				"Head Width",
				"Voice Pitch",
				"Character Depth",
				"Body Color",
				"Body Color",
				"Body Color",
				"Body Color",
				"Hair Color",
				"Hair Color",
				"Hair Color",
				"Hair Color",
				"Misc Color",
				"Misc Color",
				"Misc Color",
				"Misc Color",
			];
			// Every slider gets both a Min and a Max entry.
			MinMax[] minmaxes = [MinMax.Min, MinMax.Max];

			// One pass per race in the defaults table; with the current table that is five races
			// and ten limit files.
			foreach (RaceType race in _defaultLimitsValues.Keys)
			{
				// Files go under a LimitCFGs folder inside the Homebrewery config directory and
				// are named from the race, for example Kubold_YourLimits.cfg and
				// Kubold_OthersLimits.cfg.
				_yourLimitsFiles[race] = new ConfigFile(PathUtils.LongCombine(HB._configHomebrewery.FullName, "LimitCFGs", $"{race}_YourLimits.cfg"), true);
				_othersLimitsFiles[race] = new ConfigFile(PathUtils.LongCombine(HB._configHomebrewery.FullName, "LimitCFGs", $"{race}_OthersLimits.cfg"), true);

				// Fresh inner dictionaries are assigned with the indexer, so running Awake again
				// replaces earlier entries for the race instead of throwing on duplicate keys.
				_yourLimitsBinds[race] = [];
				_othersLimitsBinds[race] = [];

				// Uses an index rather than foreach so the same i selects both the slider and its
				// section name.
				for (int i = 0; i < new_limits.Length; i++)
				{
					CondType cond = new_limits[i];

					// Both limit sets get their own per-slider dictionary before the Min and Max
					// entries are stored in it.
					_yourLimitsBinds[race][cond] = [];
					_othersLimitsBinds[race][cond] = [];

					foreach (MinMax minmax in minmaxes)
					{
						// Binds the key "{cond}{minmax}", such as ButtMin, in the slider's section
						// of the race's YourLimits file. BepInEx returns a value already stored
						// under that section and key, and otherwise uses the table default. The
						// description text changes with Min or Max between "below" and "above".
						_yourLimitsBinds[race][cond][minmax] = _yourLimitsFiles[race].Bind(condNames[i], $"{cond}{minmax}", _defaultLimitsValues[race][cond][minmax], $"Consumable effects won't push your characters' {cond} size {(minmax == MinMax.Min ? "below" : "above")} this value. SliderRangeOverride will use this for the {cond} slider {minmax} value.");
						// Same key and default in the OthersLimits file, so the two sets start
						// equal and only differ once a file is edited. The description names
						// ClampPlayerProportions as the consumer of this set.
						_othersLimitsBinds[race][cond][minmax] = _othersLimitsFiles[race].Bind(condNames[i], $"{cond}{minmax}", _defaultLimitsValues[race][cond][minmax], $"Consumable effects won't push any characters' {cond} size {(minmax == MinMax.Min ? "below" : "above")} this value. ClampPlayerProportions will use this for all players' {minmax}imum {cond} size.");
					}
				}
			}
		}
	}
}
