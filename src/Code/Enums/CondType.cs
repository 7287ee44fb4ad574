namespace Homebrewery.Code.Enums
{
    /// <summary>
    /// Undefined is the default value (0), so an unset condition reads as Undefined.
    /// </summary>
    internal enum CondType
    {
        Undefined,

        /// Hurt player automatically
        Damage,
        /// Apply bleeding to player
        Gash,
        /// Chilling
        Cold,
        /// Burning
        Spicy,
        /// Make player change localGravity
        Gravity,
        /// Make player run faster
        Speed,
        /// Make player jump higher
        Jump,
        /// Make player invisible
        Invisible,


        /// Make player sit
        Sit,
        /// Make player cross-legged sit
        Sit2,
        /// Make player dance
        Dance,
        /// <summary>
        /// Gesture conditions from here on carry no doc comment of their own.
        /// </summary>
        Point,
        Ponder,
        Think,
        /// Make fun of someone
        Taunt,
        /// Nod your head
        Nod,
        /// Shrug with arms
        Shrug,
        /// Clap with hands
        Clap,
        /// Go in a drunken state
        Drunk,
        /// Cure drunken state
        Sober,


        /// <summary>
        /// Rainbow colour cycling conditions, split by body part.
        /// </summary>
        RainbowHair,
        RainbowFur,
        RainbowMisc,
        /// Remove all Dye from your hair
        HairWash,
        /// Forces you to use the flattened chest state
        ChestBinded,
        /// <summary>
        /// Body shape and size conditions.
        /// </summary>
        BoobsOn,
        BoobsOff,
        Boobs,
        Butt,
        Belly,
        Height,
        Width,
        Depth,
        HeightWidth,
        WidthDepth,
        HeightDepth,
        HeightWidthDepth,
        Head,
        Arms,
        Torso,
        Muzzle,
        Voice,
        /// Involuntarily knocks you back a little
        Knockback,
        /// <summary>
        /// Forced movement or pose conditions.
        /// </summary>
        FallForwards,
        FallBackwards,
        /// Forces flattened chestpiece state
        Flattened,
        /// Flips your body upside-down
        Flip,
        Spin,
        Roll,
        /// Keep your eyes in the center position
        EyesCenter,
        /// Keep your eyes in the closed position
        EyesClosed,
        /// Keep your eyes looking up
        EyesUp,
        /// Keep your eyes looking down
        EyesDown,
        /// Keep your eyes looking left
        EyesLeft,
        /// Keep your eyes looking right
        EyesRight,
        /// Keep your eyes in the pissed position
        EyesPissed,
        /// Keep your eyes in the hurt position
        EyesHurt,

        /// Keep your mouth in the open position
        MouthOpen,
        /// Keep your mouth closed
        MouthClosed,
        /// Remove all or one condition(s) by name
        RemoveAll,
        /// <summary>
        /// Hunger sits alone before the colour adjustment conditions that follow.
        /// </summary>
        Hunger,
        /// Hue of body
        BodyHue,
        /// Saturation of body
        BodySaturation,
        /// Brightness of body
        BodyBrightness,
        /// Contrast of body
        BodyContrast,
        /// Hue of hair
        HairHue,
        /// Saturation of hair
        HairSaturation,
        /// Brightness of hair
        HairBrightness,
        /// Contrast of hair
        HairContrast,
        /// Hue of misc
        MiscHue,
        /// Saturation of misc
        MiscSaturation,
        /// Brightness of misc
        MiscBrightness,
        /// Contrast of misc
        MiscContrast,

        /// <summary>
        /// This is the last member; new members added after it keep the earlier numeric values
        /// unchanged.
        /// </summary>
        Poison
    }
}
