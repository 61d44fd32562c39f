/*
 * Declares nested state types for Character, most named after grapple moves, plus a
 * ForcedRunningState and a set of Fall and Land states. Each state derives either from
 * GrappledState, overriding Symbol and some of the boolean properties DeferSetState, FlipX,
 * ReverseAfterCompleting, ApplyGravity, ActiveRagDoll, EndInDownedState, ResetDownedTimer and
 * FlipAfterDowned, or from StateProvider.State, where it only lists interfaces. None of them
 * declares fields or constructor logic. What sets one state apart from another is which of these
 * properties it overrides, the constant each override returns, and which interfaces it lists. The
 * base classes and the code that reads these types are what give those choices meaning.
 */
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.Actors
{
	public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
	{
		/// <summary>
		/// Derives from GrappledState and overrides only Symbol, so every other flag comes
		/// unchanged from the base class.
		/// </summary>
		protected class CitizensElbowVictimFallState : Character.GrappledState
		{
			/// <summary>
			/// Every class here that derives directly from GrappledState overrides Symbol. The
			/// three classes that derive from another victim state (TossupVictimBehindState and the
			/// two DonkeyLauncher variants) inherit it instead.
			/// </summary>
			public override string Symbol
			{
				get
				{
					return Symbols.CitizensElbowVictimFall;
				}
			}

			/// <summary>
			/// Constructors are empty and parameterless throughout, so no state type here does any
			/// per-instance setup of its own.
			/// </summary>
			public CitizensElbowVictimFallState()
			{
			}
		}

		/// <summary>
		/// Unlike most Land states below, which derive from StateProvider.State, this one is a
		/// GrappledState with its own Symbol. It lists IWhenAiDeprioritiseTarget, ICantBeGrabbed
		/// and IAmDowned but not IAmFaceUp. Any members those interfaces require must come from the
		/// base class or interface defaults, since nothing besides Symbol is declared here.
		/// </summary>
		protected class CitizensElbowVictimLandState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.CitizensElbowVictimLand;
				}
			}

			public CitizensElbowVictimLandState()
			{
			}
		}

		/// <summary>
		/// The only public nested type here, so code outside Character and its subclasses can
		/// create it or test for it; every other state is protected. It has no Symbol and is not a
		/// GrappledState. It pairs ICanBeJumpedOn with ICantRespondToOutsideInput, the interface
		/// that every other StateProvider.State-based class in this part also lists.
		/// </summary>
		public class ForcedRunningState : StateProvider.State, Ambulator.ICanBeJumpedOn, Ambulator.ICantRespondToOutsideInput
		{
			public ForcedRunningState()
			{
			}
		}

		/// <summary>
		/// Returns true for DeferSetState and FlipX and false for ReverseAfterCompleting.
		/// HeadbombVictimState uses the same three values, and TossupVictimState matches them and
		/// adds an explicit ApplyGravity of false.
		/// </summary>
		protected class IrishWhipVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.IrishWhipVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public IrishWhipVictimState()
			{
			}
		}

		/// <summary>
		/// GrappleTaunt, GrappleTauntBack, GrappleHeadbutt, GrappleSlap, HairGrab, GrappleSwitch
		/// and GrappleSwitchBack all override Symbol alone. They differ from one another only in
		/// the symbol they report and in their runtime type.
		/// </summary>
		protected class GrappleTauntVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleTauntVictim;
				}
			}

			public GrappleTauntVictimState()
			{
			}
		}

		/// <summary>
		/// Kept as a separate type from GrappleTauntVictimState even though no flag differs, so a
		/// check on the state's type can still tell the two apart.
		/// </summary>
		protected class GrappleTauntBackVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleTauntBackVictim;
				}
			}

			public GrappleTauntBackVictimState()
			{
			}
		}

		protected class GrappleHeadbuttVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleHeadbuttVictim;
				}
			}

			public GrappleHeadbuttVictimState()
			{
			}
		}

		protected class GrappleSlapVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleSlapVictim;
				}
			}

			public GrappleSlapVictimState()
			{
			}
		}

		protected class HairGrabVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HairGrabVictim;
				}
			}

			public HairGrabVictimState()
			{
			}
		}

		/// <summary>
		/// The two GrappleSwitch states share every flag; only Symbol differs.
		/// </summary>
		protected class GrappleSwitchVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleSwitchVictim;
				}
			}

			public GrappleSwitchVictimState()
			{
			}
		}

		protected class GrappleSwitchBackVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleSwitchBackVictim;
				}
			}

			public GrappleSwitchBackVictimState()
			{
			}
		}

		/// <summary>
		/// Overrides six boolean flags, more than any other state here, and sets all of them true.
		/// It also lists IAmFaceUp alongside the three downed interfaces. Only four classes here
		/// set EndInDownedState true (this one, Powerbomb, Whiplash and CloneClobber), and each of
		/// them also lists IAmDowned and IAmFaceUp, so keep those together when adding a similar
		/// move.
		/// </summary>
		protected class PowerSlamVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned, Character.IAmFaceUp
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PowerSlamVictim;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public override bool EndInDownedState
			{
				get
				{
					return true;
				}
			}

			public PowerSlamVictimState()
			{
			}
		}

		/// <summary>
		/// Sets ApplyGravity, FlipX, DeferSetState and ReverseAfterCompleting all true.
		/// HammerbombVictimState repeats this exact set, and JudoThrowVictimState uses the same set
		/// plus ResetDownedTimer.
		/// </summary>
		protected class ScoopSlamVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.ScoopSlamVictim;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public ScoopSlamVictimState()
			{
			}
		}

		/// <summary>
		/// Flag for flag the same as ScoopSlamVictimState; only Symbol and the type differ.
		/// </summary>
		protected class HammerbombVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HammerbombVictim;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public HammerbombVictimState()
			{
			}
		}

		/// <summary>
		/// Unlike the slam states above, it does not override ApplyGravity, and it adds
		/// ResetDownedTimer. It has a matching BellySuplex Fall and Land pair below.
		/// </summary>
		protected class BellySuplexVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BellySuplexVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public BellySuplexVictimState()
			{
			}
		}

		/// <summary>
		/// Fall states of this kind derive straight from StateProvider.State rather than
		/// GrappledState. They have no Symbol or grapple flags of their own and list only
		/// ICantRespondToOutsideInput.
		/// </summary>
		protected class BellySuplexVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public BellySuplexVictimFallState()
			{
			}
		}

		/// <summary>
		/// Land states of this kind list IWhenAiDeprioritiseTarget, ICantBeGrabbed and IAmDowned on
		/// top of ICantRespondToOutsideInput, and never IAmFaceUp. Every StateProvider.State-based
		/// Land type below uses this same four-interface set.
		/// </summary>
		protected class BellySuplexVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public BellySuplexVictimLandState()
			{
			}
		}

		/// <summary>
		/// Apart from Symbol, overrides only ActiveRagDoll, so every other flag keeps the
		/// GrappledState value.
		/// </summary>
		protected class RollingBlunderVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.RollingBlunderVictim;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public RollingBlunderVictimState()
			{
			}
		}

		/// <summary>
		/// Lists the same interfaces as PowerSlamVictimState and gives the same values for FlipX,
		/// ReverseAfterCompleting, ActiveRagDoll and EndInDownedState. It does not override
		/// DeferSetState or ApplyGravity, so those two come from GrappledState.
		/// </summary>
		protected class PowerbombVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned, Character.IAmFaceUp
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PowerbombVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public override bool EndInDownedState
			{
				get
				{
					return true;
				}
			}

			public PowerbombVictimState()
			{
			}
		}

		/// <summary>
		/// Returns false for FlipX and true for ReverseAfterCompleting, and overrides nothing else
		/// besides Symbol.
		/// </summary>
		protected class TowelWhipVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TowelWhipVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public TowelWhipVictimState()
			{
			}
		}

		/// <summary>
		/// Base for TossupVictimBehindState, which inherits Symbol, DeferSetState and ApplyGravity
		/// from here. ApplyGravity returns false here, the opposite of the slam states above.
		/// </summary>
		protected class TossupVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TossupVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public TossupVictimState()
			{
			}
		}

		/// <summary>
		/// Inherits its parent's Symbol, so both Tossup types report Symbols.TossupVictim. It turns
		/// FlipX to false and ReverseAfterCompleting to true, and adds ResetDownedTimer. These
		/// overrides compile only because the parent's overrides stay virtual; sealing any of them
		/// in TossupVictimState would break this class.
		/// </summary>
		protected class TossupVictimBehindState : Character.TossupVictimState
		{
			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public TossupVictimBehindState()
			{
			}
		}

		protected class TossupVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public TossupVictimFallState()
			{
			}
		}

		protected class TossupVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public TossupVictimLandState()
			{
			}
		}

		/// <summary>
		/// Combines DeferSetState true with ApplyGravity false and ActiveRagDoll true. FlipX and
		/// ReverseAfterCompleting both return false, unlike PiledriverVictimLandState, where both
		/// are true.
		/// </summary>
		protected class PiledriverVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PiledriverVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public PiledriverVictimState()
			{
			}
		}

		/// <summary>
		/// Unlike the StateProvider.State-based Fall states, this is a GrappledState with its own
		/// Symbol. It returns true for ApplyGravity, which PiledriverVictimState sets false.
		/// </summary>
		protected class PiledriverVictimFallState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PiledriverVictimFall;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public PiledriverVictimFallState()
			{
			}
		}

		/// <summary>
		/// Also a GrappledState, with FlipX and ReverseAfterCompleting true, and it lists none of
		/// the downed interfaces. The separate PiledriverDrop Fall and Land types below are the
		/// ones that list the input, AI, grab and downed interfaces.
		/// </summary>
		protected class PiledriverVictimLandState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PiledriverVictimLand;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public PiledriverVictimLandState()
			{
			}
		}

		/// <summary>
		/// The PiledriverDrop pair follows the StateProvider.State pattern: the Fall type lists
		/// only ICantRespondToOutsideInput, and the Land type adds the AI, grab and downed
		/// interfaces.
		/// </summary>
		protected class PiledriverDropVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public PiledriverDropVictimFallState()
			{
			}
		}

		protected class PiledriverDropVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public PiledriverDropVictimLandState()
			{
			}
		}

		/// <summary>
		/// PavementBreaker, RudySalad and Bulldog share the same four overrides: DeferSetState
		/// true, FlipX true, ReverseAfterCompleting false and ActiveRagDoll true. Each has its own
		/// Fall and Land pair.
		/// </summary>
		protected class PavementBreakerVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.PavementBreakerVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public PavementBreakerVictimState()
			{
			}
		}

		protected class PavementBreakerVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public PavementBreakerVictimFallState()
			{
			}
		}

		protected class PavementBreakerVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public PavementBreakerVictimLandState()
			{
			}
		}

		/// <summary>
		/// Flag for flag the same as PavementBreakerVictimState; only Symbol and the type differ.
		/// </summary>
		protected class RudySaladVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.RudySaladVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public RudySaladVictimState()
			{
			}
		}

		protected class RudySaladVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public RudySaladVictimFallState()
			{
			}
		}

		protected class RudySaladVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public RudySaladVictimLandState()
			{
			}
		}

		/// <summary>
		/// The only state here that overrides FlipAfterDowned. It returns false for it while still
		/// setting EndInDownedState, FlipX, ReverseAfterCompleting and ActiveRagDoll true, and it
		/// lists IAmFaceUp.
		/// </summary>
		protected class WhiplashVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned, Character.IAmFaceUp
		{
			public override string Symbol
			{
				get
				{
					return Symbols.WhiplashVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool FlipAfterDowned
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public override bool EndInDownedState
			{
				get
				{
					return true;
				}
			}

			public WhiplashVictimState()
			{
			}
		}

		/// <summary>
		/// Heads a family of five TornadoDdt types: this one with ApplyGravity false;
		/// GrappledState-based Fall and Land types, each with its own Symbol; and
		/// StateProvider.State-based LandFall and LandLand types.
		/// </summary>
		protected class TornadoDdtVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TornadoDdtVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public TornadoDdtVictimState()
			{
			}
		}

		/// <summary>
		/// Overrides only ApplyGravity besides Symbol, returning true where TornadoDdtVictimState
		/// returns false.
		/// </summary>
		protected class TornadoDdtVictimFallState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TornadoDdtVictimFall;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public TornadoDdtVictimFallState()
			{
			}
		}

		/// <summary>
		/// Matches PiledriverVictimLandState except that FlipX returns false here; both return true
		/// for ReverseAfterCompleting.
		/// </summary>
		protected class TornadoDdtVictimLandState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TornadoDdtVictimLand;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public TornadoDdtVictimLandState()
			{
			}
		}

		/// <summary>
		/// The LandFall and LandLand types follow the StateProvider.State Fall and Land pattern,
		/// not the GrappledState one used by the two types above.
		/// </summary>
		protected class TornadoDdtVictimLandFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public TornadoDdtVictimLandFallState()
			{
			}
		}

		protected class TornadoDdtVictimLandLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public TornadoDdtVictimLandLandState()
			{
			}
		}

		/// <summary>
		/// ChompVictimState and SpinnyThingVictimState override Symbol only.
		/// </summary>
		protected class ChompVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.ChompVictim;
				}
			}

			public ChompVictimState()
			{
			}
		}

		protected class SpinnyThingVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.SpinnyThingVictim;
				}
			}

			public SpinnyThingVictimState()
			{
			}
		}

		/// <summary>
		/// HurlyBurly, JumpHurlyBurly, HackeySack, SpikeyMikey, BarrelToss, AlleyOop and
		/// JavelinToss all list the three downed interfaces directly on a GrappledState and set
		/// ResetDownedTimer true. HackeySack is the only one of them whose FlipX returns true.
		/// </summary>
		protected class HurlyBurlyVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HurlyBurlyVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public HurlyBurlyVictimState()
			{
			}
		}

		/// <summary>
		/// Same flags and interfaces as HurlyBurlyVictimState; only Symbol and the type differ.
		/// </summary>
		protected class JumpHurlyBurlyVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.JumpHurlyBurlyVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public JumpHurlyBurlyVictimState()
			{
			}
		}

		/// <summary>
		/// Matches HurlyBurlyVictimState except that FlipX returns true.
		/// </summary>
		protected class HackeySackVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HackeySackVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public HackeySackVictimState()
			{
			}
		}

		/// <summary>
		/// SpikeyMikey, BarrelToss and AlleyOop below repeat the HurlyBurly overrides and
		/// interfaces exactly.
		/// </summary>
		protected class SpikeyMikeyVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.SpikeyMikeyVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public SpikeyMikeyVictimState()
			{
			}
		}

		protected class BarrelTossVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BarrelTossVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public BarrelTossVictimState()
			{
			}
		}

		protected class AlleyOopVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.AlleyOopVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public AlleyOopVictimState()
			{
			}
		}

		/// <summary>
		/// Sets DeferSetState true and FlipX false, adds ResetDownedTimer, and does not override
		/// ReverseAfterCompleting, so that value comes from GrappledState.
		/// </summary>
		protected class FlipFatterVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.FlipFatterVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public FlipFatterVictimState()
			{
			}
		}

		protected class FlipFatterVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public FlipFatterVictimFallState()
			{
			}
		}

		protected class FlipFatterVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public FlipFatterVictimLandState()
			{
			}
		}

		/// <summary>
		/// Besides Symbol, declares only ReverseAfterCompleting, returning false.
		/// </summary>
		protected class BobsledVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BobsledVictim;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public BobsledVictimState()
			{
			}
		}

		/// <summary>
		/// Same overrides as FlipFatterVictimState, plus ReverseAfterCompleting true.
		/// </summary>
		protected class TwirlyNoodleVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.TwirlyNoodleVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public TwirlyNoodleVictimState()
			{
			}
		}

		protected class TwirlyNoodleVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public TwirlyNoodleVictimFallState()
			{
			}
		}

		protected class TwirlyNoodleVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public TwirlyNoodleVictimLandState()
			{
			}
		}

		/// <summary>
		/// Gives the same DeferSetState, FlipX and ReverseAfterCompleting values as
		/// ScoopSlamVictimState (all true) but does not override ApplyGravity.
		/// </summary>
		protected class SuperBarfVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.SuperBarfVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public SuperBarfVictimState()
			{
			}
		}

		/// <summary>
		/// The only state here that combines FlipX false with both ReverseAfterCompleting and
		/// ActiveRagDoll true. It also sets DeferSetState true.
		/// </summary>
		protected class SpineMoosherVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.SpineMoosherVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public SpineMoosherVictimState()
			{
			}
		}

		protected class SpineMoosherVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public SpineMoosherVictimFallState()
			{
			}
		}

		protected class SpineMoosherVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public SpineMoosherVictimLandState()
			{
			}
		}

		/// <summary>
		/// The third state with exactly the PavementBreakerVictimState override set.
		/// </summary>
		protected class BulldogVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BulldogVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public BulldogVictimState()
			{
			}
		}

		protected class BulldogVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public BulldogVictimFallState()
			{
			}
		}

		protected class BulldogVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public BulldogVictimLandState()
			{
			}
		}

		/// <summary>
		/// Symbol-only state.
		/// </summary>
		protected class NegaNoogieVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.NegaNoogieVictim;
				}
			}

			public NegaNoogieVictimState()
			{
			}
		}

		/// <summary>
		/// Same three overrides and values as IrishWhipVictimState, but unlike IrishWhip it has a
		/// Fall and Land pair below.
		/// </summary>
		protected class HeadbombVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HeadbombVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public HeadbombVictimState()
			{
			}
		}

		protected class HeadbombVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public HeadbombVictimFallState()
			{
			}
		}

		protected class HeadbombVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public HeadbombVictimLandState()
			{
			}
		}

		/// <summary>
		/// The two WreckingBall states are GrappledStates with opposite ReverseAfterCompleting
		/// values, and only the Roll state sets ActiveRagDoll true.
		/// </summary>
		protected class WreckingBallGrabVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.WreckingBallGrabVictim;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public WreckingBallGrabVictimState()
			{
			}
		}

		protected class WreckingBallRollVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.WreckingBallRollVictim;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ActiveRagDoll
			{
				get
				{
					return true;
				}
			}

			public WreckingBallRollVictimState()
			{
			}
		}

		protected class GrappleKneeVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleKneeVictim;
				}
			}

			public GrappleKneeVictimState()
			{
			}
		}

		/// <summary>
		/// A separate type from GrappleKneeVictimState; nothing differs except Symbol.
		/// </summary>
		protected class ProvieGrappleKneeVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.ProvieGrappleKneeVictim;
				}
			}

			public ProvieGrappleKneeVictimState()
			{
			}
		}

		/// <summary>
		/// Base for the Backwards and Forwards variants, which inherit Symbol and ApplyGravity
		/// false from here. ScissorExploderVictimState declares these same four values.
		/// </summary>
		protected class DonkeyLauncherVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.DonkeyLauncherVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public DonkeyLauncherVictimState()
			{
			}
		}

		/// <summary>
		/// Flips ReverseAfterCompleting and FlipX to true compared with its parent and adds
		/// ResetDownedTimer. DeferSetState true and ApplyGravity false are inherited.
		/// </summary>
		protected class DonkeyLauncherBackwardsVictimState : Character.DonkeyLauncherVictimState
		{
			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public DonkeyLauncherBackwardsVictimState()
			{
			}
		}

		/// <summary>
		/// Overrides nothing, so it gives the same answers as DonkeyLauncherVictimState, including
		/// Symbol. Only a check on its runtime type tells it apart from the parent.
		/// </summary>
		protected class DonkeyLauncherForwardsVictimState : Character.DonkeyLauncherVictimState
		{
			public DonkeyLauncherForwardsVictimState()
			{
			}
		}

		protected class DonkeyLauncherVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public DonkeyLauncherVictimFallState()
			{
			}
		}

		protected class DonkeyLauncherVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public DonkeyLauncherVictimLandState()
			{
			}
		}

		/// <summary>
		/// Helldriver and BomberGrabPunch override Symbol only.
		/// </summary>
		protected class HelldriverVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.HelldriverVictim;
				}
			}

			public HelldriverVictimState()
			{
			}
		}

		protected class BomberGrabPunchVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BomberGrabPunchVictim;
				}
			}

			public BomberGrabPunchVictimState()
			{
			}
		}

		/// <summary>
		/// Overrides FlipX and ReverseAfterCompleting, both true, and nothing else besides Symbol.
		/// </summary>
		protected class BrainbusterVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BrainbusterVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public BrainbusterVictimState()
			{
			}
		}

		/// <summary>
		/// Lists no downed interfaces. FlexPressVictimState below lists all three and sets FlipX
		/// false without touching ResetDownedTimer.
		/// </summary>
		protected class FlexPressStartVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.FlexPressStartVictim;
				}
			}

			public FlexPressStartVictimState()
			{
			}
		}

		protected class FlexPressVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.FlexPressVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public FlexPressVictimState()
			{
			}
		}

		/// <summary>
		/// Same interfaces and FlipX value as FlexPressVictimState, and it also sets
		/// ResetDownedTimer true, matching the HurlyBurly group.
		/// </summary>
		protected class JavelinTossVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public override string Symbol
			{
				get
				{
					return Symbols.JavelinTossVictim;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public JavelinTossVictimState()
			{
			}
		}

		/// <summary>
		/// FamilyJewelsBreaker and GrappleKo override Symbol only.
		/// </summary>
		protected class FamilyJewelsBreakerVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.FamilyJewelsBreakerVictim;
				}
			}

			public FamilyJewelsBreakerVictimState()
			{
			}
		}

		protected class GrappleKoVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.GrappleKoVictim;
				}
			}

			public GrappleKoVictimState()
			{
			}
		}

		/// <summary>
		/// Same four values as DonkeyLauncherVictimState. AtomicThrowVictimState below uses this
		/// set plus ResetDownedTimer, and both have their own Fall and Land pair.
		/// </summary>
		protected class ScissorExploderVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.ScissorExploderVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public ScissorExploderVictimState()
			{
			}
		}

		protected class ScissorExploderVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public ScissorExploderVictimFallState()
			{
			}
		}

		protected class ScissorExploderVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public ScissorExploderVictimLandState()
			{
			}
		}

		/// <summary>
		/// The BostonCrab start and main states are both Symbol-only GrappledStates with no downed
		/// interfaces.
		/// </summary>
		protected class BostonCrabStartVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BostonCrabStartVictim;
				}
			}

			public BostonCrabStartVictimState()
			{
			}
		}

		protected class BostonCrabVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.BostonCrabVictim;
				}
			}

			public BostonCrabVictimState()
			{
			}
		}

		/// <summary>
		/// The only state here that overrides DeferSetState to false. Otherwise it follows the
		/// face-up downed pattern of PowerSlam and Powerbomb, with EndInDownedState true, and it
		/// does not override ActiveRagDoll.
		/// </summary>
		protected class CloneClobberVictimState : Character.GrappledState, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned, Character.IAmFaceUp
		{
			public override string Symbol
			{
				get
				{
					return Symbols.CloneClobberVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return false;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool EndInDownedState
			{
				get
				{
					return true;
				}
			}

			public CloneClobberVictimState()
			{
			}
		}

		/// <summary>
		/// ScoopSlamVictimState's four true flags plus ResetDownedTimer true.
		/// </summary>
		protected class JudoThrowVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.JudoThrowVictim;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return true;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return true;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public JudoThrowVictimState()
			{
			}
		}

		/// <summary>
		/// ScissorExploderVictimState's four values plus ResetDownedTimer true.
		/// </summary>
		protected class AtomicThrowVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.AtomicThrowVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ReverseAfterCompleting
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public AtomicThrowVictimState()
			{
			}
		}

		protected class AtomicThrowVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public AtomicThrowVictimFallState()
			{
			}
		}

		protected class AtomicThrowVictimLandState : StateProvider.State, Ambulator.ICantRespondToOutsideInput, Character.IWhenAiDeprioritiseTarget, Character.ICantBeGrabbed, Character.IAmDowned
		{
			public AtomicThrowVictimLandState()
			{
			}
		}

		/// <summary>
		/// Sets DeferSetState true, ApplyGravity false and ResetDownedTimer true, and FlipX returns
		/// false. It does not override ReverseAfterCompleting, so that value comes from
		/// GrappledState.
		/// </summary>
		protected class AboreStunnerVictimState : Character.GrappledState
		{
			public override string Symbol
			{
				get
				{
					return Symbols.AboreStunnerVictim;
				}
			}

			public override bool DeferSetState
			{
				get
				{
					return true;
				}
			}

			public override bool FlipX
			{
				get
				{
					return false;
				}
			}

			public override bool ApplyGravity
			{
				get
				{
					return false;
				}
			}

			public override bool ResetDownedTimer
			{
				get
				{
					return true;
				}
			}

			public AboreStunnerVictimState()
			{
			}
		}

		/// <summary>
		/// Follows the StateProvider.State Fall pattern and lists only ICantRespondToOutsideInput.
		/// </summary>
		protected class AboreStunnerVictimFallState : StateProvider.State, Ambulator.ICantRespondToOutsideInput
		{
			public AboreStunnerVictimFallState()
			{
			}
		}
	}
}
