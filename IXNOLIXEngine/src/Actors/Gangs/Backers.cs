/*
 * Defines seven sealed Backer characters: Derrick, Mel, Kevin, John, Danny, Dallaria and Lawrence.
 * They all have the same shape: a constant CharacterType, two constructors that hand off to
 * Backer, Create and CreateBoss factories, and a per-class static move table. Each factory builds
 * the object through CharacterFactory with that character's entry from
 * updateContext.GameState.definitions. It then sets Name from a string looked up by the tag set
 * (Backer, character symbol, Name). GetMoveTable only returns the static field, which holds its
 * default value until SetupMoveTable fills it through BackerSetupMoveTableInternal. Derrick is the
 * only one that also implements IAmLikeABoss and adds entrance and landing state handlers.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Gangs
{	
	/// <summary>
	/// The only backer here that implements IAmLikeABoss. Nothing in this class calls its two
	/// private state handlers directly.
	/// </summary>
	public sealed class Derrick : Backer, IAmLikeABoss
    {
        #region Properties

        /// <summary>
        /// Constant result, so every Derrick reports CharacterType.Derrick whether Create or
        /// CreateBoss built it.
        /// </summary>
        public override CharacterType Type
        {
            get { return CharacterType.Derrick; }
        }
        
        #endregion
        
        #region Constructor, destructor, Create / clone methods
        
        /// <summary>
        /// Builds from an animation set; all setup happens in Backer.
        /// </summary>
        public Derrick(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Builds from a level Thing and the current update context; all setup happens in Backer.
        /// </summary>
        public Derrick(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        
        #endregion
        
        #region Methods
        
        #region States
        
        /// <summary>
        /// Entering the entrance state always starts the Idle animation. previousState is ignored,
        /// so the result is the same whatever state came before.
        /// </summary>
        private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}
		
		/// <summary>
		/// Runs on each update while landing: it moves first, then checks whether the landing
		/// animation has finished.
		/// </summary>
		private void State_Landing_Update(UpdateContext updateContext)
		{
			// Movement runs before the Done check, so the update that finishes the animation still
			// applies its fall step.
			MoveTryFallToGround(updateContext);

			// The character stays in the landing state until the animation reports Done. Only then
			// does it hand over to a general state or a jump.
			if (currentAnimation.Done)
			{
				ReplaceWithGeneralStateOrJump(updateContext);
			}
		}

        #endregion
        
        #region Factories
        
        /// <summary>
        /// Passes NamingType.None so the factory does not pick a name; Name is set right after from
        /// the string table. The controller type and team are passed through unchanged with the
        /// backerDerrick definitions.
        /// </summary>
        public static Derrick Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Derrick output = CharacterFactory.Character<Derrick>(updateContext, position, NamingType.None, controllerType,
                team,
                updateContext.GameState.definitions.backerDerrick);

			// Looked up after construction, so this overwrites any Name the factory set. The same
			// tag set is used by CreateBoss, so a boss and a regular Derrick get the same name.
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Derrick, Symbols.Name));
			return output;
        }
        
        /// <summary>
        /// Boss variant: takes no controller type, and no naming type reaches
        /// CharacterFactory.Boss. It reuses the backerDerrick definitions, so any difference from
        /// Create comes from Boss&lt;T&gt; alone.
        /// </summary>
        public static Derrick CreateBoss(UpdateContext updateContext, Position position, Team team)
        {
			Derrick output = CharacterFactory.Boss<Derrick>(updateContext, position, team,
				updateContext.GameState.definitions.backerDerrick);

			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Derrick, Symbols.Name));
			return output;
		}

        #endregion
        
        #region Movetable stuff

        /// <summary>
        /// Every instance returns the same class-wide table. It is whatever SetupMoveTable last
        /// stored.
        /// </summary>
        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }
        
        /// <summary>
        /// Static, so one table per backer class is shared by all its instances; Derrick's and
        /// Mel's tables are separate fields.
        /// </summary>
        private static MoveTable moveTable;
        /// <summary>
        /// The generic argument ties the built table to this class. The out parameter stores it in
        /// moveTable, and the same call's result is returned, so the field and the caller see one
        /// result.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            return BackerSetupMoveTableInternal<Derrick>(out moveTable);
        }

        #endregion
        #endregion
    }
    
	/// <summary>
	/// Same pattern as Derrick but without IAmLikeABoss or custom state handlers, so every state
	/// comes from Backer.
	/// </summary>
	public sealed class Mel : Backer
	{
		#region Properties

		/// <summary>
		/// Constant result, so every Mel reports CharacterType.Mel.
		/// </summary>
		public override CharacterType Type
		{
			get { return CharacterType.Mel; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods
		
		public Mel(AnimationSet animationSet) : base(animationSet) { }

		public Mel(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Builds a regular Mel from the backerMel definitions, with the given controller type and
		/// team and no factory naming.
		/// </summary>
		public static Mel Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Mel output = CharacterFactory.Character<Mel>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerMel);
				
			// Name always comes from the (Backer, Mel, Name) lookup, set after the factory
			// returns.
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Mel, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss variant using the same definitions and name key as Create; only the factory call
		/// differs.
		/// </summary>
		public static Mel CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Mel output = CharacterFactory.Boss<Mel>(updateContext, position, team,
				updateContext.GameState.definitions.backerMel);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Mel, Symbols.Name));
			return output;
		}

		#endregion
		
		#region Movetable stuff

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		/// <summary>
		/// Per-class static table, filled only through SetupMoveTable below.
		/// </summary>
		private static MoveTable moveTable;
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<Mel>(out moveTable);
		}

		#endregion
	}
	
	/// <summary>
	/// Kevin follows the shared backer pattern with the backerKevin definitions and the (Backer,
	/// Kevin, Name) key.
	/// </summary>
	public sealed class Kevin : Backer
	{
		#region Properties

		public override CharacterType Type
		{
			get { return CharacterType.Kevin; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods	
		
		public Kevin(AnimationSet animationSet) : base(animationSet) { }

		public Kevin(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Regular Kevin with no factory naming; the name is set below from the string lookup.
		/// </summary>
		public static Kevin Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Kevin output = CharacterFactory.Character<Kevin>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerKevin);
				
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Kevin, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss Kevin: no controller type is passed, and the definitions and name key match Create.
		/// </summary>
		public static Kevin CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Kevin output = CharacterFactory.Boss<Kevin>(updateContext, position, team,
				updateContext.GameState.definitions.backerKevin);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Kevin, Symbols.Name));
			return output;
		}
		
		#endregion
		
		#region Movetable stuff

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		private static MoveTable moveTable;
		/// <summary>
		/// Builds Kevin's table through the shared Backer helper and stores it in moveTable by out.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<Kevin>(out moveTable);
		}

		#endregion
	}
	
	/// <summary>
	/// John follows the shared backer pattern with the backerJohn definitions and the (Backer,
	/// John, Name) key.
	/// </summary>
	public sealed class John : Backer
	{
		#region Properties
		
		public override CharacterType Type
		{
			get { return CharacterType.John; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods
		
		public John(AnimationSet animationSet) : base(animationSet) { }

		public John(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Regular John: the definitions come from game state, and Name is overwritten after the
		/// factory returns.
		/// </summary>
		public static John Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			John output = CharacterFactory.Character<John>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerJohn);
				
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.John, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss John, built by CharacterFactory.Boss from the same definitions as Create.
		/// </summary>
		public static John CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			John output = CharacterFactory.Boss<John>(updateContext, position, team,
				updateContext.GameState.definitions.backerJohn);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.John, Symbols.Name));
			return output;
		}

		#endregion
		
		#region Movetable stuff

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		private static MoveTable moveTable;
		/// <summary>
		/// Fills John's static table and returns it; until this runs, GetMoveTable returns the
		/// field's default.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<John>(out moveTable);
		}

		#endregion
	}
	
	/// <summary>
	/// Danny follows the shared backer pattern with the backerDanny definitions and the (Backer,
	/// Danny, Name) key.
	/// </summary>
	public sealed class Danny : Backer
	{
		#region Properties
		
		public override CharacterType Type
		{
			get { return CharacterType.Danny; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods
		
		public Danny(AnimationSet animationSet) : base(animationSet) { }

		public Danny(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Regular Danny with the given controller type and team; the name comes afterwards from
		/// the string lookup.
		/// </summary>
		public static Danny Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Danny output = CharacterFactory.Character<Danny>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerDanny);
				
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Danny, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss Danny: only position, team and definitions reach the boss factory.
		/// </summary>
		public static Danny CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Danny output = CharacterFactory.Boss<Danny>(updateContext, position, team,
				updateContext.GameState.definitions.backerDanny);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Danny, Symbols.Name));
			return output;
		}

		#endregion
		
		#region Movetable stuff
		
		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		private static MoveTable moveTable;
		/// <summary>
		/// Builds Danny's table and stores it in the class's own static field.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<Danny>(out moveTable);
		}

		#endregion
	}
	
	/// <summary>
	/// Dallaria follows the same pattern, with backerDallaria definitions and the Backer, Dallaria, Name
	/// key.
	/// </summary>
	public sealed class Dallaria : Backer
	{
		#region Properties

		/// <summary>
		/// Constant result, so every Dallaria reports CharacterType.Dallaria.
		/// </summary>
		public override CharacterType Type
		{
			get { return CharacterType.Dallaria; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods
		
		public Dallaria(AnimationSet animationSet) : base(animationSet) { }

		public Dallaria(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Regular Dallaria, built without factory naming and then named from the lookup.
		/// </summary>
		public static Dallaria Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Dallaria output = CharacterFactory.Character<Dallaria>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerDallaria);
				
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Dallaria, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss Dallaria, sharing Create's definitions and name key.
		/// </summary>
		public static Dallaria CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Dallaria output = CharacterFactory.Boss<Dallaria>(updateContext, position, team,
				updateContext.GameState.definitions.backerDallaria);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Dallaria, Symbols.Name));
			return output;
		}

		#endregion
		
		#region Movetable stuff

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		private static MoveTable moveTable;
		/// <summary>
		/// Builds Dallaria's table through the shared helper; the result is both stored by out and
		/// returned.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<Dallaria>(out moveTable);
		}
		
		#endregion
	}
	
	/// <summary>
	/// Lawrence follows the shared backer pattern with the backerLawrence definitions and the
	/// (Backer, Lawrence, Name) key.
	/// </summary>
	public sealed class Lawrence : Backer
	{
		#region Properties
		
		public override CharacterType Type
		{
			get { return CharacterType.Lawrence; }
		}
		
		#endregion
		
		#region Constructor, destructor, Create / clone methods
		
		public Lawrence(AnimationSet animationSet) : base(animationSet) { }

		public Lawrence(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		
		#endregion
		
		#region Factories
		
		/// <summary>
		/// Regular Lawrence: the factory builds from backerLawrence, then Name is set from the
		/// lookup.
		/// </summary>
		public static Lawrence Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
		{
			Lawrence output = CharacterFactory.Character<Lawrence>(updateContext, position, NamingType.None, controllerType,
				team,
				updateContext.GameState.definitions.backerLawrence);
				
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Lawrence, Symbols.Name));
			return output;
		}
		
		/// <summary>
		/// Boss Lawrence: no controller type is passed, and the definitions and name key match
		/// Create.
		/// </summary>
		public static Lawrence CreateBoss(UpdateContext updateContext, Position position, Team team)
		{
			Lawrence output = CharacterFactory.Boss<Lawrence>(updateContext, position, team,
				updateContext.GameState.definitions.backerLawrence);
			
			output.Name = updateContext.GetSingleString(new TagSet(Symbols.Backer, Symbols.Lawrence, Symbols.Name));
			return output;
		}

		#endregion
		
		#region Movetable stuff

		public override MoveTable GetMoveTable()
		{
			return moveTable;
		}
		
		private static MoveTable moveTable;
		/// <summary>
		/// Builds Lawrence's table and stores it in the static field that GetMoveTable returns.
		/// </summary>
		private static MoveTable SetupMoveTable()
		{
			return BackerSetupMoveTableInternal<Lawrence>(out moveTable);
		}

		#endregion
	}	
}
