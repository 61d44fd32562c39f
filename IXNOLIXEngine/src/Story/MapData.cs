using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Story
{
	/// <summary>
	/// A hideout or subway marker on the world map, shown while isVisibleFunc holds for the story.
	/// </summary>
	public class MapLocationData
	{
		public Position position;
		public Func<StoryProgress, bool> isVisibleFunc;
	}

	/// <summary>
	/// A story objective on the world map: the boss head (pipHead) at position, and the line the
	/// dialogueSpeaker says about it.
	/// </summary>
	public class MapObjectiveData
	{
		public Position position;
		public bool flipX;
		public AnimationSet dialogueSpeaker;
		public AnimationSet pipHead;
		public TagSet dialogueTags;
		public Func<StoryProgress, bool> isVisibleFunc;
	}

	/// <summary>
	/// An objective the world map currently lists: its index in Definitions.mapObjectives and
	/// the speaker's name as shown.
	/// </summary>
	public struct MapObjectiveInstance
	{
		public byte index;
		public string speakerName;
	}

	/// <summary>
	/// One character's slice of Definitions.movesList: count entries from start.
	/// </summary>
	public struct MoveListIndex
	{
		public CharacterType characterType;
		public int start;
		public int count;
	}
}
