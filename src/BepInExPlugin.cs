/*
 * Acts as the BepInEx entry point, requiring CodeTalker and CommandLib and optionally using
 * AtlyssGLTF. The constructor passes the plugin's file location and logger to static fields on HB.
 * Awake then creates a persistent GameObject, attaches an HB component to it and stores that
 * component in HB._self.
 */
using BepInEx;
using BepInEx.Configuration;
using Homebrewery.Code.Config;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Homebrewery
{
	[BepInPlugin("Homebrewery", "Homebrewery", "4.7.64")]
	[BepInDependency("Marioalexsan.AtlyssGLTF", BepInDependency.DependencyFlags.SoftDependency)]
	[BepInDependency("CodeTalker", BepInDependency.DependencyFlags.HardDependency)]
	[BepInDependency("Soggy_Pancake.CommandLib", BepInDependency.DependencyFlags.HardDependency)]
	public class BepInExPlugin : BaseUnityPlugin
	{
        public BepInExPlugin()
        {
	        HB._dll = new FileInfo(this.Info.Location);
	        HB._logger = this.Logger;
        }

		public void Awake()
		{
			HB._homebreweryGameObject = new GameObject("Homebrewery-GameObject");
			// DontDestroyOnLoad keeps this object and its HB component alive across scene loads.
			DontDestroyOnLoad(HB._homebreweryGameObject);

			HB._self = HB._homebreweryGameObject.AddComponent<HB>();
		}
	}
}
