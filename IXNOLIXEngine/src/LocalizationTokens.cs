/*
 * Holds bracketed placeholders for pronouns and player names. Unlocked player name tokens come as
 * a separate start and end piece.
 */
namespace IXNOLIX.Engine;
public static class LocalizationTokens {
    public static string HisHerToken = "[his/her]";
    public static string HimHerToken = "[him/her]";
    public static string HeSheCapsToken = "[He/She]";
    public static string HeSheToken = "[he/she]";
    public static string UnlockedPlayerNameTokenStart = "[PLAYER_";
    public static string UnlockedPlayerNameTokenEnd = "]";
    public static string PlayerNameToken = "[PLAYER]";

}
