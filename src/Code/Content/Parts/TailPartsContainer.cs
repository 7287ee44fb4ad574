/*
 * Collects tail part folders into a case-insensitive string-keyed dictionary and initializes them.
 * GetPartFolders fills the dictionary, and Count and InitParts both work from it.
 */
using System;
using System.Collections.Generic;
using Homebrewery.Code.Enums;
using UnityEngine;
using static Homebrewery.Code.Content.Parts.PartsContainer;

namespace Homebrewery.Code.Content.Parts;

/// <summary>
/// A data container for Apostle TailParts.
/// </summary>
internal sealed class TailPartsContainer : PartsContainer
{
	/// <summary>
	/// <inheritdoc cref="PartsContainer.GetPartFolders()"/>
	/// </summary>
	internal override void GetPartFolders()
	{
		// The range [1..] skips the first race type, so no tail folders are gathered for it.
		GetRaceDirectoryInfos(RaceTypes[1..]);
		GetPartFolders<TailPartFolder>(_partFolders, RaceDirectoryInfos, ContentPack);
	}

	internal override int Count => _partFolders.Count;

	internal override void InitParts()
	{
		InitParts(_partFolders);
	}

	private readonly Dictionary<string, TailPartFolder> _partFolders = new(StringComparer.OrdinalIgnoreCase);
}
