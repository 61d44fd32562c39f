/*
 * Lists the moves a dojo sells to the shopping player, followed by two fixed entries, Practice and
 * Nothing. Update looks up that player from the current DojoBehaviour's shop menu. GetCount and
 * DrawItemAt then each find the player's moves as the span from the first to the last item in this
 * dojo's bank that has the player's character type.
 */
namespace IXNOLIX.Engine.UI;
using System;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Actors;
using Helpers;
using IXNOLIX.Engine.Story;
using Microsoft.Xna.Framework;
using Pixel3D;
using Common;
using Pixel3D.Animations;

public class DojoMenu : ShoppingMenu {
    Character shoppingPlayer;
    public DojoMenu(DrawableGameMenu parent, int index, string symbol, Position position, int width, int height) 
        : base(parent, index, symbol, position, width, height) {
    }
    public override int ItemsPerPage => 5;

    public override void Update(IReadOnlyContext context, Definitions definitions) {
        DojoBehaviour behaviour = (DojoBehaviour)context.GameState.currentLevelBehaviour;
        // Until this runs, shoppingPlayer is null, and GetCount then reports only the two fixed
        // entries.
        shoppingPlayer =  context.GameState.GetPlayerIncludeInactive(behaviour.shopMenu.playerIndex);
    }
    public override Position DrawItemAt(
        int itemIndex,
        ref Position itemPosition,
        Position offset,
        CustomDrawContext drawContext,
        bool blink) {
        Position screenPosition = itemPosition;
        screenPosition.Y -= 17;

        Language language = drawContext.localSettings.language;

        Definitions defs = drawContext.definitions;
        int playerMovesStart, playerMovesEnd;
        DojoItem[] dojoItems = defs.dojoItemsBank[shopIndex];

        GetPlayerMoveIndices(shoppingPlayer, defs, dojoItems, out playerMovesStart, out playerMovesEnd);
        DojoItem lookingAtItem;
        string disp;
        // The last two indices are always the fixed entries. With moves at bank indices 2 to 4,
        // the count is 5: item 3 shows Practice, item 4 shows Nothing, and items 0 to 2 show bank
        // items 2 to 4.
        if (itemIndex == GetCount(defs) - 2) {
            lookingAtItem = null;
            disp = defs.GetSingleString(Symbols.Practice, language);
        }
        else if(itemIndex == GetCount(defs) - 1){
            lookingAtItem = null;
            disp = defs.GetSingleString(Symbols.Nothing, language);
        }
        else {
            lookingAtItem = dojoItems[Math.Max(0, playerMovesStart + itemIndex)];
            disp = defs.GetSingleString(lookingAtItem.moveTag, language);
        }
        // The fixed entries never count as bought, so they draw white and pass a null item to
        // DrawItemPrice.
        bool alreadyBought = lookingAtItem != null && shoppingPlayer.IsMoveUnlocked(lookingAtItem.unlockIndex);

        Microsoft.Xna.Framework.Color textColor = NESColors.White;
        if (alreadyBought) {
            textColor = NESColors.Silver;
        }
        this.DrawScrollingLine(this.parent, drawContext, itemPosition, screenPosition, itemIndex, disp, textColor);

        if (!alreadyBought) {
            DrawItemPrice(drawContext, itemPosition, offset, lookingAtItem);
        }

        // The caller's position moves 15 on Y for the next row, while the returned screen position
        // is the copy offset by 17 at the start.
        itemPosition.Y -= 15;


        return screenPosition;
    }

    public override int GetCount(Definitions definitions) {
        int count;
        GetPlayerMoveIndices(shoppingPlayer, definitions, definitions.dojoItemsBank[shopIndex], out int playerMovesStart, out int playerMovesEnd);
        if (playerMovesStart == -1) {
            return 2; // no moves available for this player, only practice and nevermind.
        }
        else {
            count = playerMovesEnd - playerMovesStart + 1;
        }
        return count + 2; // plus practice and nevermind.
    }

    public void GetPlayerMoveIndices(Character player, Definitions definitions, DojoItem[] dojoItems, out int start, out int end) {
        start = -1;
        end = -1;
        if (player == null) return;
        GetMoveIndicesForPlayer(dojoItems, player.Type, ref start, ref end);
    }

    public static void GetMoveIndicesForPlayer(DojoItem[] dojoItems, CharacterType characterType, ref int start, ref int end) {
        // Both start and end must come in as -1. Start keeps the first match and end keeps the
        // last.
        for (int i = 0; i < dojoItems.Length; i++) {
            DojoItem move = dojoItems[i];
            if (move.characterType == characterType) {
                if (start == -1) {
                    start = i;
                }
                end = i;
            }
        }
    }
}
