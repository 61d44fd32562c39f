/*
 * Holds a move's score and best-effort flag, and prints as its score.
 */
namespace IXNOLIX.Engine.Controllers {
    public struct MoveOption {
        public int score;
        public bool bestEffort;
        
        public override string ToString() => score.ToString();
    }
}
