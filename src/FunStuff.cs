/*
 * Sets the bumpscosity setting to one of seven fixed values at random, then logs a message for
 * whichever range the stored value falls in. The value is written to the current MainConfig before
 * the message is chosen, so the setting and the log line always agree.
 */
using Homebrewery.Code.Config;
using UnityEngine;

namespace Homebrewery
{
    internal static class FunStuff
    {
        internal static void Bumpscosity()
        {
            int[] bumpsOptions =
            {
                0,
                1,
                12,
                50,
                76,
                100,
                1000
            };
            
            // With int arguments, Random.Range excludes its upper bound, so the index runs from 0
            // to 6 and each of the seven values is equally likely.
            MainConfig._current._bumpscosity.Value = bumpsOptions[Random.Range(0, bumpsOptions.Length)];

            // The message is chosen from the value stored in the config entry, not from the local
            // pick.
            var bumps = MainConfig._current._bumpscosity.Value;

            // Zero and any negative value land here; each later branch only needs an upper bound
            // because the earlier branches have already ruled out smaller values.
            if (bumps <= 0)
            {
                HB.Log("Dear me, where did all the bumpscosity go? Quite unnerving in here with all of it gone.\n", 0);
            }
            else if (bumps < 12)
            {
                // Of the listed options, only 1 reaches this branch; 2 to 11 would get the "few"
                // message.
                if (bumps == 1)
                {
                    HB.Log("Well I'm quite feeling the lack of bumpscosity in here.\nOnly a single bumpscosit. Still, it'll have to do.\n", 0);
                }
                else
                {
                    HB.Log("Well I'm quite feeling the lack of bumpscosity in here.\nOnly a few bumpscosits. Still, it'll have to do.\n", 0);    
                }
            }
            else if (bumps < 50)
            {
                HB.Log("Just a light breeze of bumpscosity in here at the moment, not bad. I personally enjoy a bit more bumpscosity, but at this amount it's absolutely reasonable.\n", 0);
            }
            else if (bumps < 100)
            {
                // For example, 50 fails the checks for below 12 and below 50, then passes below
                // 100 and below 76, giving the "pleasant" message, while 76 gets the "getting up
                // there" message.
                if (bumps < 76)
                {
                    HB.Log("Ahh, quite a pleasant amount of bumpscosity we've got today, wouldn't you say? Very enjoyable.\n", 0);
                }
                else
                {
                    HB.Log("Well, the bumpscosity in here is really getting up there, isn't it?\nNo matter, the story must carry on no matter how much or how little bumpscosity there is.\n", 0);
                }
            }
            else if (bumps < 1000)
            {
                HB.Log("Who turned up the bumpscosity so high?\nI like bumpscosity as much as the next person, but a hundred is quite a lot, wouldn't you say?\n", 0);
            }
            else
            {
                HB.Log("My god, the bumpscosity in here is absolutely overwhelming.\nA thousand?! You people have got to be nuts!\nHow can you stand this much bumpscosity?\n", 0);
            }
        }
    }
}
