/*
 * A door that keeps the base Door's opening rules unchanged and only adds the
 * IAmInterestingToTheCamera marker; both constructors pass straight through to Door.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.Doors
{
    public class ClassroomDoor : Door, IAmInterestingToTheCamera
    {
        public ClassroomDoor(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public ClassroomDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }
    }
}
