/*
 * Maps each sound effect and music track the engine plays to the string key used when requesting
 * it. Keeping the keys as fields means callers refer to one field rather than repeating the
 * literal at every call site.
 */
using Pixel3D;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Centrally defines the string names of all our various audio files,
	/// in case we need to switch to a different audio engine later and
	/// switch between different resources.
	/// </summary>
	public static class CueName
	{
		/// <summary>
		/// The values are static readonly rather than const, so callers read them at run time. A
		/// changed key therefore takes effect without recompiling the assemblies that reference it.
		/// </summary>
		public static readonly string WhooshSound = "whoosh";
		public static readonly string DeathSound = "death_sound";
		public static readonly string NavNegativeSound = "navigate_negative";
		public static readonly string NavPositiveSound = "navigate_positive";
		public static readonly string NavSelectSound = "navigate_select";
		public static readonly string TextBlipSound = "text_blip";
		public static readonly string CoinPickupSound = "coin_pickup";
		public static readonly string LevelUpSound = "level_up";
		public static readonly string CoinBounceSound = "coin_bounce";
		public static readonly string BlockSound = "block";
		public static readonly string CabinetImpactSound = "cabinet_impact";
		public static readonly string CabinetBreakSound = "cabinet_break";
		public static readonly string CardFlipSound = "card_flip";
		public static readonly string CardSelectSound = "card_transition";
		public static readonly string SelectScreenReadySound = "select_screen_ready";
		public static readonly string PunchSound = "punch";
		public static readonly string JumpSound = "jump";
		public static readonly string JumpLandSound = "jump_landed";
		public static readonly string RopeBounceSound = "rope_bounce";
		/// <summary>
		/// Several keys, like this one and the next, end in _loop. Nothing here marks a sound as
		/// looping, so whether it repeats is decided by whatever plays the key.
		/// </summary>
		public static readonly string ArenaTimeoutWarningSound = "arena_clock_tick_loop";
		public static readonly string TvStaticSound = "tv_static_loop";
		public static readonly string ArenaTimeoutSound = "arena_time_out";
		public static readonly string CharacterObjectHitSound = "object_kick";
		public static readonly string NotEnoughSpecialSound = "not_enough_sp";
		/// <summary>
		/// This field holds the same key as PunchSound, but the two are separate fields. Editing
		/// the value of one here does not change the other.
		/// </summary>
		public static readonly string DefaultImpactSound = "punch";
		public static readonly string DefaultWeaponBounceSound = "baseball_bounce";
		public static readonly string ElevatorMovementSound = "elevator_movement_loop";
		public static readonly string ElevatorDingSound = "elevator_light_ding";
		public static readonly string ElevatorStartStopSound = "elevator_start_stop";
		public static readonly string RiverLoopSound = "river_loop";
		public static readonly string YelpSound = "yelp_1";
		public static readonly string RainDropSound = "raindrop_single";
		public static readonly string TireSquealLoopSound = "tire_squeall_loop";
		public static readonly string HelicopterLoopSound = "helicopter_loop";
		public static readonly string BlareLoopSound = "police_siren_stage_1";
		public static readonly string SirenLoopSound = "police_siren_stage_2";
		public static readonly string EngineLoopSound = "motorcycle_engine_loop";
		public static readonly string SubwayDoorsCloseSound = "subway_doors_close";
		public static readonly string SubwayDoorsOpenSound = "subway_doors_open";
		public static readonly string TitleScreenFireLoop = "title_screen_fire_loop";
		public static readonly string EngineLoopForEndingSound = "motorcycle_engine_loop-ending";
		public static readonly string ComputerSound = "dr_d_computer_loop";
		public static readonly string Rain = "rain";
		public static readonly string Achievement = "achievement";

		// Music tracks:
		public static readonly string TitlesMusic = @"music\titles";
		/// <summary>
		/// Verbatim strings keep the backslash literal, so the other music keys contain a single
		/// backslash between folder and name. This key has no folder segment at all.
		/// </summary>
		public static readonly string CalriniaMusic = @"calrinia";
		public static readonly string CutsceneFlashbackExitMusic = @"music\cutscene-flashback-exit";
		public static readonly string CutsceneFlashbackIntroMusic = @"music\cutscene-flashback-intro";
		public static readonly string CharacterSelectMusic = @"music\character_select";
	}
}
