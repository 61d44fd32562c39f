/*
 * Moves and regroups up to four players laid out in a row: playerIndices gives the player at each
 * position, teamIndices holds team numbers, and slotStates marks active entries with nonzero
 * values. SlideRight and SlideLeft shift a player one step. Depending on its neighbours' teams,
 * the player joins a neighbour's team, splits off into a new team (highest number in use plus
 * one), or trades places through SwapRight or SwapLeft, which wrap around the ends of the row.
 * Each slide ends with CollapseTeams, which renumbers teams so the numbers in use run from 0 with
 * no gaps. Display and GetCapsuleLayout then read the same arrays to build bracketed text and to
 * pick a CapsuleLayout from the order of team numbers along the row.
 */
using System;
using System.Text;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.UI.Helpers
{
    /// <summary>
    /// All members are static and change the caller's arrays in place; no instance state is kept.
    /// </summary>
    public class TeamCapsuleCalculator
    {
        /// <summary>
        /// Scratch buffer CollapseTeams fills when exactly two entries are active; being static, it
        /// is shared by every call and overwritten each time.
        /// </summary>
        private static readonly byte[] Two = new byte[2];
        /// <summary>
        /// Scratch buffer for exactly three active entries; with four, CollapseTeams works directly
        /// in teamIndices.
        /// </summary>
        private static readonly byte[] Three = new byte[3];

        /// <summary>
        /// Example with all four active, positions [0,1,2,3] and every team 0: sliding player 3
        /// (last position) finds the previous neighbour on its team and no next, so it gets GetMax
        /// + 1 = 1, giving teams [0,0,0,1]. Sliding player 1 instead, with both neighbours on team
        /// 0, only swaps it with the player at position 2.
        /// </summary>
        public static void SlideRight(byte playerIndex, byte[] teamIndices, byte[] playerIndices, byte[] slotStates)
        {
            byte current;

            // Finds the position holding playerIndex; the loop has no other stop, so playerIndex
            // must appear in playerIndices.
            for (current = 0; playerIndices[current] != playerIndex; current++)
            {
            }

            // Last position within the active count: 3, less one for each inactive entry, so one
            // inactive slot makes it 2.
            byte maxIndex = 3;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] == 0)
                {
                    maxIndex--;
                }
            }

            byte currentTeam = teamIndices[playerIndex];
            // These two are range checks on current only; the slotStates test is added in the next
            // two lines.
            bool isNextOnTeam = current < maxIndex;
            bool isPreviousOnTeam = current > 0;
            bool nextIsActive = isNextOnTeam && slotStates[current + 1] != 0;
            bool previousIsActive = isPreviousOnTeam && slotStates[current - 1] != 0;

            // The next neighbour is on another team: the player either leaves a team it shares
            // with the previous neighbour for a new one, or joins the next neighbour's team.
            if (nextIsActive && teamIndices[playerIndices[current + 1]] != currentTeam)
            {
                if (current > 0 && currentTeam == teamIndices[playerIndices[current - 1]])
                {
                    // Example with positions [0,1,2,3] and teams [0,0,1,1]: sliding player 1 sees
                    // next team 1 and previous team 0, so it gets GetMax + 1 = 2, giving
                    // [0,2,1,1]. CollapseTeams finds no gap there, and GetCapsuleLayout reads
                    // 0,2,1,1 as OneOneTwo.
                    teamIndices[playerIndex] = (byte) (GetMax(teamIndices, slotStates) + 1);
                }
                else
                {
                    // Joins the next neighbour's team; if that empties its old team number,
                    // CollapseTeams below closes the gap.
                    teamIndices[playerIndex] = teamIndices[playerIndices[current + 1]];
                }
            }
            else if (previousIsActive && currentTeam == teamIndices[playerIndices[current - 1]])
            {
                if (nextIsActive && teamIndices[playerIndices[current + 1]] == currentTeam)
                {
                    // With the same team on both sides, sliding only reorders players within the
                    // team.
                    SwapRight(playerIndex, playerIndices, slotStates);
                }
                else
                {
                    // At the right end of its team, the player splits off into a new team.
                    teamIndices[playerIndex] = (byte) (GetMax(teamIndices, slotStates) + 1);
                }
            }
            else
            {
                // Neither neighbour case applies, so only the position changes; from the last
                // active position the player wraps to position 0.
                SwapRight(playerIndex, playerIndices, slotStates);
            }

            // Runs after every branch, so team numbers are compact again whichever change was
            // made.
            CollapseTeams(teamIndices, slotStates);
        }

        /// <summary>
        /// Finds playerIndex, which must be present, and passes its position to the private
        /// overload.
        /// </summary>
        public static void SwapRight(byte playerIndex, byte[] playerIndices, byte[] slotStates)
        {
            byte current;

            for (current = 0; playerIndices[current] != playerIndex; current++)
            {
            }

            SwapRight(playerIndex, current, playerIndices, slotStates);
        }

        /// <summary>
        /// Mirror of SlideRight with the neighbours exchanged: join the previous neighbour's team,
        /// split off when leaving a team shared with the next neighbour, or swap left through
        /// SwapLeft, then compact with CollapseTeams.
        /// </summary>
        public static void SlideLeft(byte playerIndex, byte[] teamIndices, byte[] playerIndices, byte[] slotStates)
        {
            int current;

            for (current = 0; playerIndices[current] != playerIndex; current++)
            {
            }

            byte maxIndex = 3;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] == 0)
                {
                    maxIndex--;
                }
            }

            byte currentTeam = teamIndices[playerIndex];
            bool isNextOnTeam = current < maxIndex;
            bool isPreviousOnTeam = current > 0;
            bool previousIsActive = isPreviousOnTeam && slotStates[current - 1] != 0;
            bool nextIsActive = isNextOnTeam && slotStates[current + 1] != 0;

            // Example with positions [0,1,2,3] and teams [0,0,1,1]: sliding player 2 sees previous
            // team 0 and next on its own team 1, so it gets GetMax + 1 = 2, giving [0,0,2,1].
            if (previousIsActive && teamIndices[playerIndices[current - 1]] != currentTeam)
            {
                if (current < maxIndex && currentTeam == teamIndices[playerIndices[current + 1]])
                {
                    teamIndices[playerIndex] = (byte) (GetMax(teamIndices, slotStates) + 1);
                }
                else
                {
                    // Joins the previous neighbour's team.
                    teamIndices[playerIndex] = teamIndices[playerIndices[current - 1]];
                }
            }
            else if (nextIsActive && currentTeam == teamIndices[playerIndices[current + 1]])
            {
                if (previousIsActive && teamIndices[playerIndices[current - 1]] == currentTeam)
                {
                    // Inside a team, only the order of its players changes.
                    SwapLeft(playerIndex, playerIndices, slotStates);
                }
                else
                {
                    teamIndices[playerIndex] = (byte) (GetMax(teamIndices, slotStates) + 1);
                }
            }
            else
            {
                // Only the position changes; from position 0, SwapLeft wraps the player to the
                // last active position.
                SwapLeft(playerIndex, playerIndices, slotStates);
            }

            CollapseTeams(teamIndices, slotStates);
        }

        /// <summary>
        /// Finds playerIndex, which must be present, and delegates to the overload that takes its
        /// position.
        /// </summary>
        public static void SwapLeft(byte playerIndex, byte[] playerIndices, byte[] slotStates)
        {
            byte current;

            for (current = 0; playerIndices[current] != playerIndex; current++)
            {
            }

            SwapLeft(playerIndex, current, playerIndices, slotStates);
        }

        /// <summary>
        /// Example with [a,b,c,d] all active, moving a from position 0: SwapRight runs on the
        /// player at index 0, then 1, then 2, which is a each time, giving [b,a,c,d], [b,c,a,d],
        /// [b,c,d,a]; the final write puts a at maxIndex 3.
        /// </summary>
        public static void SwapLeft(byte playerIndex, byte current, byte[] playerIndices, byte[] slotStates)
        {
            // maxIndex becomes the position before the first inactive entry, so [1,1,0,0] gives 1;
            // with none inactive it stays 3. Only the active run starting at position 0 is used.
            int maxIndex = 3;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] == 0)
                {
                    maxIndex = i - 1;
                    break;
                }
            }

            int index;

            if (current == 0)
            {
                for (index = 0; index < maxIndex; index++)
                {
                    SwapRight(playerIndices[index], playerIndices, slotStates);
                }

                playerIndices[maxIndex] = playerIndex;
            }
            else
            {
                // Plain exchange with the left neighbour.
                int previous = current - 1;
                byte swap = playerIndices[previous];
                playerIndices[previous] = playerIndex;
                playerIndices[current] =  swap;
            }
        }

        /// <summary>
        /// Renumbers active team numbers to run from 0 with no gaps while keeping their relative
        /// order: with three active, [2,0,2] becomes [1,0,1]. Fewer than two active entries leave
        /// teamIndices untouched, and more than four throw ArgumentException.
        /// </summary>
        public static void CollapseTeams(byte[] teamIndices, byte[] slotStates)
        {
            sbyte firstIndex = -1;
            byte activePlayerCount = 0;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] != 0)
                {
                    if (firstIndex == -1)
                    {
                        firstIndex = (sbyte) i;
                    }

                    activePlayerCount++;
                }
            }

            if (activePlayerCount < 2)
            {
                return;
            }

            byte[] teams;

            switch (activePlayerCount)
            {
                case 2:
                    teams = Two;
                    break;
                case 3:
                    teams = Three;
                    break;
                case 4:
                    // With four active entries the buffer is teamIndices itself; when those are
                    // slots 0 to 3, the copy below writes each value onto itself and the
                    // renumbering happens in place.
                    teams = teamIndices;
                    break;
                default:
                    throw new ArgumentException();
            }

            activePlayerCount = 0;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] != 0)
                {
                    // Packs active teams in slot order, so buffer index k holds the k-th active
                    // slot's team.
                    teams[activePlayerCount] = teamIndices[i];
                    activePlayerCount++;
                }
            }

            bool hasGap = false;

            // Walks team numbers downward from the highest, 3. Once a higher number has been
            // found in use, each unused lower number shifts every number above it down by one.
            // Example: [0, 0, 3, 3] becomes [0, 0, 2, 2], then [0, 0, 1, 1].
            for (int i = teamIndices.Length - 1; i >= 0; i--)
            {
                bool found = false;

                for (int j = 0; j < teams.Length; j++)
                {
                    if (teams[j] == i)
                    {
                        hasGap = true;
                        found = true;

                        break;
                    }
                }

                if (hasGap && !found)
                {
                    for (int j = 0; j < teams.Length; j++)
                    {
                        if (teams[j] > i)
                        {
                            teams[j]--;
                        }
                    }
                }
            }

            activePlayerCount = 0;

            // Writes the renumbered values back to the active slots in the same order they were
            // packed.
            for (int i = 0; i < teamIndices.Length; i++)
            {
                if (slotStates[i] != 0)
                {
                    teamIndices[i] = teams[activePlayerCount];
                    activePlayerCount++;
                }
            }
        }

        /// <summary>
        /// Builds text such as "[0, 1, 2], [3]". Trace with all four active, positions [0,1,2,3]
        /// and teams [0,0,0,1]: positions 0 and 1 are followed by a same-team player, so each gets
        /// ", ". At position 2 the next team differs, which closes "]" and adds ", " because two
        /// teams remain. Position 3 is the last active one and closes its own bracket.
        /// </summary>
        public static string Display(byte[] teamIndices, byte[] playerIndices, byte[] slotStates)
        {
            StringBuilder sb = new StringBuilder();

            int activePlayers = 0;

            for (int i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[i] != 0)
                {
                    activePlayers++;
                }
            }

            int previousTeamIndex = -1;
            int activePlayerCount = 0;
            // Separators between groups are limited to the team count minus one, so the last group
            // gets no trailing ", ".
            int remainingTeams = GetTeamCount(teamIndices, slotStates);

            for (int i = 0; i < 4; i++)
            {
                if (slotStates[i] != 0)
                {
                    int displayIndex = playerIndices[i];

                    if (previousTeamIndex == -1)
                    {
                        previousTeamIndex = teamIndices[displayIndex];
                        sb.Append("[");
                    }

                    sb.Append(displayIndex);
                    activePlayerCount++;

                    // Looks ahead only while another active position is still to come; position 3
                    // never looks ahead.
                    if (activePlayerCount < activePlayers && i <= 2)
                    {
                        int next = i + 1;

                        // Steps over inactive positions to the next active one.
                        while (slotStates[next] == 0)
                        {
                            next++;

                            if (next > 3)
                            {
                                next = 0;
                            }
                        }

                        // A run ends when the next player's team differs from the team of the
                        // run's first player.
                        if (next == i || teamIndices[playerIndices[next]] != previousTeamIndex)
                        {
                            sb.Append("]");
                            previousTeamIndex = -1;

                            if (remainingTeams > 1)
                            {
                                sb.Append(", ");
                                remainingTeams--;
                            }
                        }
                        else
                        {
                            sb.Append(", ");
                        }
                    }
                    else
                    {
                        sb.Append("]");
                        previousTeamIndex = -1;

                        if (remainingTeams > 1)
                        {
                            sb.Append(", ");
                            remainingTeams--;
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Counts the distinct team numbers among active entries, pairing teamIndices[i] with
        /// slotStates[i]. Only numbers 0 to 3 count, so active teams [0,2,2,0] give 2 and a team 5
        /// adds nothing.
        /// </summary>
        public static byte GetTeamCount(byte[] teamIndices, byte[] slotStates)
        {
            byte team0 = 0;
            byte team1 = 0;
            byte team2 = 0;
            byte team3 = 0;

            // slotStates must be at least as long as teamIndices.
            for (int i = 0; i < teamIndices.Length; i++)
            {
                byte slotState = slotStates[i];

                if (slotState != 0)
                {
                    byte teamIndex = teamIndices[i];

                    switch (teamIndex)
                    {
                        case 0:
                            team0++;
                            continue;
                        case 1:
                            team1++;
                            continue;
                        case 2:
                            team2++;
                            continue;
                        case 3:
                            team3++;
                            continue;
                        default:
                            continue;
                    }
                }
            }

            byte count = 0;

            if (team0 > 0) count++;
            if (team1 > 0) count++;
            if (team2 > 0) count++;
            if (team3 > 0) count++;

            return count;
        }

        /// <summary>
        /// Reads team numbers in display order (the player at each position, skipping players whose
        /// slotStates entry is zero) and matches the sequence against fixed patterns for two, three
        /// or four players. Example: display teams 0,2,1,1 give OneOneTwo. Zero or one player, and
        /// any sequence no pattern lists, give One.
        /// </summary>
        public static CapsuleLayout GetCapsuleLayout(byte[] teamIndices, byte[] playerIndices, byte[] slotStates)
        {
            byte displayed0 = 0;
            byte displayed1 = 0;
            byte displayed2 = 0;
            byte displayed3 = 0;

            byte displayCount = 0;

            for (byte i = 0; i < slotStates.Length; i++)
            {
                if (slotStates[playerIndices[i]] != 0)
                {
                    byte teamIndex = teamIndices[playerIndices[i]];
                    displayCount++;
                    {
                        // Only the first four active players are recorded; continue inside the
                        // switch moves on to the next i.
                        switch (displayCount)
                        {
                            case 1:
                                displayed0 = teamIndex;
                                continue;
                            case 2:
                                displayed1 = teamIndex;
                                continue;
                            case 3:
                                displayed2 = teamIndex;
                                continue;
                            case 4:
                                displayed3 = teamIndex;
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }

            if (displayCount == 0)
            {
                return CapsuleLayout.One;
            }

            if (displayCount == 1)
            {
                return CapsuleLayout.One;
            }

            if (displayCount == 2)
            {
                // Two players: teams 0 and 1 in either order, or both 0.
                if ((displayed0 == 0 && displayed1 == 1) ||
                    (displayed0 == 1 && displayed1 == 0))
                {
                    return CapsuleLayout.OneOne;
                }

                if (displayed0 == 0 && displayed1 == 0)
                {
                    return CapsuleLayout.Two;
                }
            }

            if (displayCount == 3)
            {
                // Every order of 0, 1 and 2: three teams of one.
                if ((displayed0 == 0 && displayed1 == 1 && displayed2 == 2) ||
                    (displayed0 == 0 && displayed1 == 2 && displayed2 == 1) ||
                    (displayed0 == 1 && displayed1 == 0 && displayed2 == 2) ||
                    (displayed0 == 1 && displayed1 == 2 && displayed2 == 0) ||
                    (displayed0 == 2 && displayed1 == 0 && displayed2 == 1) ||
                    (displayed0 == 2 && displayed1 == 1 && displayed2 == 0))
                {
                    return CapsuleLayout.OneOneOne;
                }

                // A pair followed by a single, with numbers 0 and 1 either way round.
                if ((displayed0 == 0 && displayed1 == 0 && displayed2 == 1) ||
                    (displayed0 == 1 && displayed1 == 1 && displayed2 == 0))
                {
                    return CapsuleLayout.TwoOne;
                }

                // A single followed by a pair.
                if ((displayed0 == 1 && displayed1 == 0 && displayed2 == 0) ||
                    (displayed0 == 0 && displayed1 == 1 && displayed2 == 1))
                {
                    return CapsuleLayout.OneTwo;
                }

                if (displayed0 == 0 && displayed1 == 0 && displayed2 == 0)
                {
                    return CapsuleLayout.Three;
                }
            }

            if (displayCount == 4)
            {
                // All 24 orders of 0 to 3: four teams of one.
                if ((displayed0 == 0 && displayed1 == 1 && displayed2 == 2 && displayed3 == 3) ||
                    (displayed0 == 0 && displayed1 == 1 && displayed2 == 3 && displayed3 == 2) ||
                    (displayed0 == 0 && displayed1 == 2 && displayed2 == 1 && displayed3 == 3) ||
                    (displayed0 == 0 && displayed1 == 2 && displayed2 == 3 && displayed3 == 1) ||
                    (displayed0 == 0 && displayed1 == 3 && displayed2 == 1 && displayed3 == 2) ||
                    (displayed0 == 0 && displayed1 == 3 && displayed2 == 2 && displayed3 == 1) ||
                    (displayed0 == 1 && displayed1 == 0 && displayed2 == 3 && displayed3 == 2) ||
                    (displayed0 == 1 && displayed1 == 0 && displayed2 == 2 && displayed3 == 3) ||
                    (displayed0 == 1 && displayed1 == 2 && displayed2 == 3 && displayed3 == 0) ||
                    (displayed0 == 1 && displayed1 == 2 && displayed2 == 0 && displayed3 == 3) ||
                    (displayed0 == 1 && displayed1 == 3 && displayed2 == 2 && displayed3 == 0) ||
                    (displayed0 == 1 && displayed1 == 3 && displayed2 == 0 && displayed3 == 2) ||
                    (displayed0 == 2 && displayed1 == 0 && displayed2 == 1 && displayed3 == 3) ||
                    (displayed0 == 2 && displayed1 == 0 && displayed2 == 3 && displayed3 == 1) ||
                    (displayed0 == 2 && displayed1 == 1 && displayed2 == 0 && displayed3 == 3) ||
                    (displayed0 == 2 && displayed1 == 1 && displayed2 == 3 && displayed3 == 0) ||
                    (displayed0 == 2 && displayed1 == 3 && displayed2 == 0 && displayed3 == 1) ||
                    (displayed0 == 2 && displayed1 == 3 && displayed2 == 1 && displayed3 == 0) ||
                    (displayed0 == 3 && displayed1 == 0 && displayed2 == 2 && displayed3 == 1) ||
                    (displayed0 == 3 && displayed1 == 0 && displayed2 == 1 && displayed3 == 2) ||
                    (displayed0 == 3 && displayed1 == 1 && displayed2 == 2 && displayed3 == 0) ||
                    (displayed0 == 3 && displayed1 == 1 && displayed2 == 0 && displayed3 == 2) ||
                    (displayed0 == 3 && displayed1 == 2 && displayed2 == 1 && displayed3 == 0) ||
                    (displayed0 == 3 && displayed1 == 2 && displayed2 == 0 && displayed3 == 1))
                {
                    return CapsuleLayout.OneOneOneOne;
                }

                // A pair in the first two positions, then two singles, using numbers 0 to 2 in all
                // six arrangements.
                if ((displayed0 == 0 && displayed1 == 0 && displayed2 == 1 && displayed3 == 2) ||
                    (displayed0 == 0 && displayed1 == 0 && displayed2 == 2 && displayed3 == 1) ||
                    (displayed0 == 1 && displayed1 == 1 && displayed2 == 0 && displayed3 == 2) ||
                    (displayed0 == 1 && displayed1 == 1 && displayed2 == 2 && displayed3 == 0) ||
                    (displayed0 == 2 && displayed1 == 2 && displayed2 == 0 && displayed3 == 1) ||
                    (displayed0 == 2 && displayed1 == 2 && displayed2 == 1 && displayed3 == 0))
                {
                    return CapsuleLayout.TwoOneOne;
                }

                // A pair in the middle two positions between two singles.
                if ((displayed0 == 1 && displayed1 == 0 && displayed2 == 0 && displayed3 == 2) ||
                    (displayed0 == 2 && displayed1 == 0 && displayed2 == 0 && displayed3 == 1) ||
                    (displayed0 == 0 && displayed1 == 1 && displayed2 == 1 && displayed3 == 2) ||
                    (displayed0 == 2 && displayed1 == 1 && displayed2 == 1 && displayed3 == 0) ||
                    (displayed0 == 0 && displayed1 == 2 && displayed2 == 2 && displayed3 == 1) ||
                    (displayed0 == 1 && displayed1 == 2 && displayed2 == 2 && displayed3 == 0))
                {
                    return CapsuleLayout.OneTwoOne;
                }


                // Two singles followed by a pair in the last two positions.
                if ((displayed0 == 1 && displayed1 == 2 && displayed2 == 0 && displayed3 == 0) ||
                    (displayed0 == 2 && displayed1 == 1 && displayed2 == 0 && displayed3 == 0) ||
                    (displayed0 == 0 && displayed1 == 2 && displayed2 == 1 && displayed3 == 1) ||
                    (displayed0 == 2 && displayed1 == 0 && displayed2 == 1 && displayed3 == 1) ||
                    (displayed0 == 0 && displayed1 == 1 && displayed2 == 2 && displayed3 == 2) ||
                    (displayed0 == 1 && displayed1 == 0 && displayed2 == 2 && displayed3 == 2))
                {
                    return CapsuleLayout.OneOneTwo;
                }
                
                if ((displayed0 == 0 && displayed1 == 0 && displayed2 == 0 && displayed3 == 1) ||
                    (displayed0 == 1 && displayed1 == 1 && displayed2 == 1 && displayed3 == 0))
                {
                    return CapsuleLayout.ThreeOne;
                }

                if ((displayed0 == 1 && displayed1 == 0 && displayed2 == 0 && displayed3 == 0) ||
                    (displayed0 == 0 && displayed1 == 1 && displayed2 == 1 && displayed3 == 1))
                {
                    return CapsuleLayout.OneThree;
                }
                if ((displayed0 == 0 && displayed1 == 0 && displayed2 == 1 && displayed3 == 1) ||
                    (displayed0 == 1 && displayed1 == 1 && displayed2 == 0 && displayed3 == 0))
                {
                    return CapsuleLayout.TwoTwo;
                }
                if (displayed0 == 0 && displayed1 == 0 && displayed2 == 0 && displayed3 == 0)
                {
                    return CapsuleLayout.Four;
                }
            }

            // Reached by sequences no pattern lists, such as 0,1,0 for three players.
            return CapsuleLayout.One;
        }

        #region Private Methods
        /// <summary>
        /// Moves the player at current one position right, or wraps it from the last active
        /// position to position 0. Example with [a,b,c,d] moving d from position 3: c, b and a each
        /// move one right past d, giving [a,b,d,c], [a,d,b,c], [d,a,b,c]; writing d to position 0
        /// leaves it there.
        /// </summary>
        private static void SwapRight(byte playerIndex, byte current, byte[] playerIndices, byte[] slotStates)
        {
            // maxIndex becomes the position before the first inactive entry at or after current;
            // from position 3, or when none is found, it stays 3.
            byte maxIndex = 3;

            if (current < 3)
            {
                for (var i = current; i < slotStates.Length; i++)
                {
                    if (slotStates[i] == 0)
                    {
                        maxIndex = (byte)(i - 1);
                        break;
                    }
                }
            }

            int index;

            if (current == maxIndex)
            {
                for (index = maxIndex - 1; index >= 0; index--)
                {
                    // Each nested call goes through the public overload, which finds the player's
                    // current position again after the earlier exchanges.
                    SwapRight(playerIndices[index], playerIndices, slotStates);
                }

                playerIndices[0] = playerIndex;
            }
            else
            {
                int next = current + 1;
                byte swap = playerIndices[next];
                playerIndices[next] = playerIndex;
                playerIndices[current] = swap;
            }
        }

        /// <summary>
        /// Highest team number found; callers add one to open a new team. Entry 0 is the starting
        /// value whatever its state, and every active entry is compared.
        /// </summary>
        private static byte GetMax(byte[] teamIndices, byte[] slotStates)
        {
            byte max = teamIndices[0];

            for (int i = 0; i < teamIndices.Length; i++)
            {
                if (slotStates[i] != 0)
                {
                    if (teamIndices[i] > max)
                    {
                        max = teamIndices[i];
                    }
                }
            }

            return max;
        }
        #endregion
    }
}
