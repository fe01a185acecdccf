/*
 * Acts as an enum of the tile kinds found in a Tiled path layer. Each member pairs the integer
 * Tiled stores for that tile set with a text id. The constructor is private, so the static fields
 * are the only instances, and they can be compared by reference. Convert looks up a member by
 * either key through a lazily built list of all 13 members. IsStart and IsGoal group the five
 * start members and the five goal members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Path
{
	/// <summary>
	/// Describing our path data; contains all possibility of PathTypes in our language.
	/// </summary>
	public class PathDescription
	{
		//-------------------------------------------------------------------------------------------------  
		// These refer to the integer values the tile sets in the Tiled file uses to classify them; if you
		// rearrange the tile sets be sure to update these numbers accordingly.
		//-------------------------------------------------------------------------------------------------  
		private const int TILED_CRITTER_START_1 = 5;
		private const int TILED_CRITTER_START_2 = 6;
		private const int TILED_CRITTER_START_3 = 7;
		private const int TILED_CRITTER_START_4 = 8;
		private const int TILED_CRITTER_START_5 = 9;

		private const int TILED_CRITTER_GOAL_1 = 10;
		private const int TILED_CRITTER_GOAL_2 = 11;
		private const int TILED_CRITTER_GOAL_3 = 12;
		private const int TILED_CRITTER_GOAL_4 = 13;
		private const int TILED_CRITTER_GOAL_5 = 14;
		
		/// <summary>
		/// No member uses 0, which PathTile treats as "not part of the path". Tiled values 1 and 4
		/// are also unmapped, so Convert(1) or Convert(4) fails its assertion.
		/// </summary>
		private const int TILED_PATH = 3;
		private const int TILED_DEFENDER_PATH = 2;
		private const int TILED_UNPASSABLE_PATH = 15;

		//-------------------------------------------------------------------------------------------------  
		// Enum members.
		//-------------------------------------------------------------------------------------------------  
		private int tiledValue;
		/// <summary>
		/// Matched by Convert(string) with a case-sensitive, ordinal comparison; for example,
		/// "goal_1" does not match GOAL_1.
		/// </summary>
		private string textId;
		
		/// <summary>
		/// Private, so code outside this class cannot create members; this is what lets IsStart and
		/// IsGoal use ==.
		/// </summary>
		private PathDescription(int tiledValue, string textId)
		{
			this.tiledValue = tiledValue;
			this.textId = textId;
		}

		// Provides a more object-like way to access our enum members.
		public static readonly PathDescription START_1 = new PathDescription(TILED_CRITTER_START_1, "START_1");
		public static readonly PathDescription START_2 = new PathDescription(TILED_CRITTER_START_2, "START_2");
		public static readonly PathDescription START_3 = new PathDescription(TILED_CRITTER_START_3, "START_3");
		public static readonly PathDescription START_4 = new PathDescription(TILED_CRITTER_START_4, "START_4");
		public static readonly PathDescription START_5 = new PathDescription(TILED_CRITTER_START_5, "START_5");
		
		public static readonly PathDescription GOAL_1 = new PathDescription(TILED_CRITTER_GOAL_1, "GOAL_1");
		public static readonly PathDescription GOAL_2 = new PathDescription(TILED_CRITTER_GOAL_2, "GOAL_2");
		public static readonly PathDescription GOAL_3 = new PathDescription(TILED_CRITTER_GOAL_3, "GOAL_3");
		public static readonly PathDescription GOAL_4 = new PathDescription(TILED_CRITTER_GOAL_4, "GOAL_4");
		public static readonly PathDescription GOAL_5 = new PathDescription(TILED_CRITTER_GOAL_5, "GOAL_5");
		
		/// <summary>
		/// The plain path member, which both Convert overloads also return when no member matches.
		/// </summary>
		public static readonly PathDescription PATH = new PathDescription(TILED_PATH, "PATH");
		public static readonly PathDescription DEFENDER_PATH = new PathDescription(TILED_DEFENDER_PATH, "DEFENDER_PATH");
		public static readonly PathDescription UNPASSABLE_PATH = new PathDescription(TILED_UNPASSABLE_PATH, "UNPASSABLE_PATH");

		// We need to have this list around for Convert() to function as expected.
		private static List<PathDescription> ALL_DESCRIPTIONS = null;

		//-------------------------------------------------------------------------------------------------  
		// Returns the PathDescription that corresponds to the value specified.
		//-------------------------------------------------------------------------------------------------  
		public static PathDescription Convert(int tiledValue)
		{
			// Convert may be called before the list exists, so the list is built on first use.
			PopulateAllDescriptions();
			
			// A linear scan over 13 entries. For example, Convert(12) passes the five starts and
			// GOAL_1 and GOAL_2 before returning GOAL_3.
			foreach (PathDescription type in ALL_DESCRIPTIONS)
			{
				if (type.tiledValue == tiledValue)
				{
					return type;
				}
			}
			
			Assertion.Assert(false, "Can't identify PathDescription from specified Tiled value: " + tiledValue);
			// Reached only after the assertion: an unknown value comes back as PATH instead of
			// null.
			return PathDescription.PATH;
		}

		//-------------------------------------------------------------------------------------------------  
		// Returns the PathDescription that corresponds to the TextID specified.
		//-------------------------------------------------------------------------------------------------  
		public static PathDescription Convert(string textId)
		{
			PopulateAllDescriptions();

			foreach (PathDescription type in ALL_DESCRIPTIONS)
			{
				if (type.textId.Equals(textId))
				{
					return type;
				}
			}

			Assertion.Assert(false, "Can't identify PathDescription from specified text ID: " + textId);
			// An unknown text id comes back as PATH in the same way.
			return PathDescription.PATH;
		}
		
		//-------------------------------------------------------------------------------------------------  
		// Returns true if this PathDescription is a critter start.
		//-------------------------------------------------------------------------------------------------  
		public static bool IsStart(PathDescription pathDesc)
		{
			// Reference comparison; it is true only for the five START members.
			return pathDesc == START_1 || pathDesc == START_2 || pathDesc == START_3 || pathDesc == START_4 || pathDesc == START_5;
		}
		
		//-------------------------------------------------------------------------------------------------  
		// Returns true if this PathDescription is a critter goal.
		//-------------------------------------------------------------------------------------------------  
		public static bool IsGoal(PathDescription pathDesc)
		{
			return pathDesc == GOAL_1 || pathDesc == GOAL_2 || pathDesc == GOAL_3 || pathDesc == GOAL_4 || pathDesc == GOAL_5;
		}

		//-------------------------------------------------------------------------------------------------  
		// Fills the list of all descriptions on first use.
		//-------------------------------------------------------------------------------------------------  
		private static void PopulateAllDescriptions()
		{
			// Built once and kept for the rest of the run; later calls skip this block.
			if (ALL_DESCRIPTIONS == null)
			{
				ALL_DESCRIPTIONS = new List<PathDescription>();
				ALL_DESCRIPTIONS.Add(PathDescription.START_1);
				ALL_DESCRIPTIONS.Add(PathDescription.START_2);
				ALL_DESCRIPTIONS.Add(PathDescription.START_3);
				ALL_DESCRIPTIONS.Add(PathDescription.START_4);
				ALL_DESCRIPTIONS.Add(PathDescription.START_5);

				ALL_DESCRIPTIONS.Add(PathDescription.GOAL_1);
				ALL_DESCRIPTIONS.Add(PathDescription.GOAL_2);
				ALL_DESCRIPTIONS.Add(PathDescription.GOAL_3);
				ALL_DESCRIPTIONS.Add(PathDescription.GOAL_4);
				ALL_DESCRIPTIONS.Add(PathDescription.GOAL_5);

				ALL_DESCRIPTIONS.Add (PathDescription.PATH);
				ALL_DESCRIPTIONS.Add (PathDescription.DEFENDER_PATH);
				ALL_DESCRIPTIONS.Add (PathDescription.UNPASSABLE_PATH);
			}
		}
		
		/// <summary>
		/// PathManager stores this integer, not the object, in PathTile.PathDescription.
		/// </summary>
		public int TiledValue
		{
			get { return tiledValue; }
		}
	}
}
