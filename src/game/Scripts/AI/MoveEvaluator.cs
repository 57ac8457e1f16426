/*
 * Scores candidate swaps for an automated player and returns the index of the highest-scoring one.
 * EvaluateMoves first sets per-level weights from the level's objectives and collects the cells
 * around objective tiles on the real board. It then replays each move on a fresh VirtualLayout and
 * adds up twenty scorer results, which read the layout's boosted cells and damage counts. All
 * state lives in static fields, so the weights, layout, neighbor list and report hold meaning only
 * during one EvaluateMoves call, and overlapping calls would share them. Most scorers append a
 * line to a text report that is logged once at the end.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public static class MoveEvaluator
{

        /// <summary>
        /// Per-level weights, rewritten by the Set methods at the start of each EvaluateMoves call.
        /// Most use a base value that is multiplied by 5 when the level has the matching objective,
        /// so the same event scores five times higher on a level that asks for it.
        /// </summary>
        private static float ColorMatchPriority;
        private static float LetterPriority;
        private static float RocksPriority;
        private static float VinesPriority;
        private static float ThornsPriority;
        private static float DisturbedTilesPriority;
        private static float NestPriority;
        private static float FlowerPriority;
        private static float DropLetterPriority;
        private static float StrongDropLetterPriority;
        private static float FrozenPriority;
        private static float SnowballPriority;
        private static float ClayPriority;
        private static float CactusPriority;
        private static float FireFlyPriority;
        private static float DispenserPriority;

        private static GameTileType GuessColor;

        /// <summary>
        /// Replaced with a new layout for every move in EvaluateMove, so each scorer sees only the
        /// board state after the move currently being scored.
        /// </summary>
        private static VirtualLayout mLayout;

        /// <summary>
        /// Recreated at the start of each EvaluateMoves call and filled by the scorers in move
        /// order.
        /// </summary>
        private static StringBuilder EvaluationReport;

        /// <summary>
        /// Cells next to active objective tiles on the real board. It is filled before the moves
        /// are scored and set to null afterwards, so it can only be read while EvaluateMoves runs.
        /// </summary>
        private static List<int> mObjectiveNeighbors;

    /// <summary>
    /// Returns -1 when there is no current level, when the list is empty, or when no move scores
    /// above zero, because bestScore starts at 0 and the comparison is strict. On a tie the earlier
    /// index wins. For example, values 0, 12 and 12 return 1, and values of -5 and 0 return -1.
    /// </summary>
    public static int EvaluateMoves(List<PotentialMatch> moves)
    {
        if (Game.Instance.CurrentLevel == null)
        {
            return -1;
        }

        // The weights must be set before any move is scored, because every scorer multiplies its
        // counts by them.
        SetColorMatchPriority();
        SetLetterPriority();
        SetRocksPriority();
        SetVinesPriority();
        SetThornsPriority();
        SetDisturbedTilesPriority();
        SetNestPriority();
        SetFlowerPriority();
        SetDropLetterPriority();
        SetStrongDropLetterPriority();
        SetFrozenPriority();
        SetSnowballPriority();
        SetClayPriority();
        SetCactusPriority();
    SetFireFlyPriority();
    // Must run before the loop because GetObjectiveNeighborsValue reads the list for every move.
    FillObjectiveNeighbors();

        EvaluationReport = new StringBuilder("----------- EVALUATION REPORT ------------\n");

        float bestScore = 0;
        int bestMatchIndex = -1;

        for (int i = 0; i < moves.Count; ++i)
        {
            // EvaluateMove writes the score into moves[i].Value, which the comparison below then
            // reads.
            EvaluateMove(moves[i]);

            if (moves[i].Value > bestScore)
            {
                bestScore = moves[i].Value;
                bestMatchIndex = i;
            }
        }

        PrintEvaluation();

        // Runs after the loop, so the neighbor list is rebuilt on the next call from the board as
        // it is then.
        ClearObjectiveNeighbors();

        return bestMatchIndex;
    }

    private static void SetColorMatchPriority()
    {
        // Stays 0 unless a collect-colour objective exists, so GetColorMatchValue then scores 0
        // whatever it counts.
        ColorMatchPriority = 0; //default value

        if (Globals.Level.Goals.HasObjective(ObjectiveType.CollectBlue)
         || Globals.Level.Goals.HasObjective(ObjectiveType.CollectGreen)
         || Globals.Level.Goals.HasObjective(ObjectiveType.CollectRed)
         || Globals.Level.Goals.HasObjective(ObjectiveType.CollectPurple)
         || Globals.Level.Goals.HasObjective(ObjectiveType.CollectPink)
         || Globals.Level.Goals.HasObjective(ObjectiveType.CollectYellow))
        {
            ColorMatchPriority = 5;
        }
    }

    private static void SetLetterPriority()
    {
        // Read again by GetVinesValue, so letters freed from vines are weighted the same as
        // letters collected directly.
        LetterPriority = 5;  //default value
    }

    private static void SetVinesPriority()
    {
        VinesPriority = 4; //default value

        if (Globals.Level.Goals.HasObjective(ObjectiveType.BreakVines))
        {
            VinesPriority *= 5;
        }
    }

    private static void SetThornsPriority()
    {
        ThornsPriority = 4; //default value

        if (Globals.Level.Goals.HasObjective(ObjectiveType.ClearThorns))
        {
            ThornsPriority *= 5;
        }
    }

    private static void SetRocksPriority()
    {
        RocksPriority = 3;  //default

        if (Globals.Level.Goals.HasObjective(ObjectiveType.ClearRocks))
        {
            RocksPriority *= 5;
        }
    }

    private static void SetDisturbedTilesPriority()
    {
        // Scaled by the number of cascade cells, so each cell adds half a point.
        DisturbedTilesPriority = 0.5f;
    }

    private static void SetNestPriority()
    {
        NestPriority = 20f;
    }

    private static void SetFlowerPriority()
    {
        FlowerPriority = 3;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.GrowFlowers))
        {
            FlowerPriority *= 5;
        }
    }

    private static void SetDropLetterPriority()
    {
        DropLetterPriority = 4;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.DropLetter))
        {
            DropLetterPriority *= 5;
        }
    }

    private static void SetStrongDropLetterPriority()
    {
        StrongDropLetterPriority = 6;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.StrongDropLetter))
        {
            StrongDropLetterPriority *= 5;
        }
    }

    private static void SetFrozenPriority()
    {
        FrozenPriority = 3;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.Frozen))
        {
            FrozenPriority *= 5;
        }
    }

    private static void SetSnowballPriority()
    {
        SnowballPriority = 10;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.Snowball))
        {
            SnowballPriority *= 5;
        }
    }

    private static void SetClayPriority()
    {
        ClayPriority = 3;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.Clay))
        {
            ClayPriority *= 5;
        }
    }

    private static void SetCactusPriority()
    {
        CactusPriority = 5;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.Cactus))
        {
            CactusPriority *= 5;
        }
    }

    private static void SetFireFlyPriority()
    {
        // 0 also acts as a switch: GetFireFlyValue returns early when this is near zero and never
        // multiplies by it.
        FireFlyPriority = 0;

        if (Globals.Level.Goals.HasObjective(ObjectiveType.FireFly))
        {
            FireFlyPriority = 10;
        }
    }

    private static void SetDispenserPriority()
    {
        DispenserPriority = 0;
    }

    private static void EvaluateMove(PotentialMatch move)
    {
        // Logs the move before scoring, so each block of report lines can be traced to its swap.
        EvaluationReport.Append("MOVE: Swap index " + move.Source + " with " + Globals.Grid.GetIndexRelativeTo(move.Source, move.Swap)
            + " to make a " + move.Tile + " " + move.mMatch + "\n");

        // A fresh layout per move keeps damage and boosted flags from one candidate out of the
        // next.
        mLayout = new VirtualLayout();

        float value = 0;

        // Must come before the scorers, since they read the Boosted flags and damage counts that
        // the move produces.
        mLayout.MakeMove(move);

        value += GetMatchValue(move);
        value += GetSetUpValue();
        value += BoostedTileValue();
        value += GetTilesDisturbedValue(move);
        value += GetLetterValue(move);
        value += GetColorMatchValue(move);
        value += GetDropLetterValue(move);
        value += GetStrongDropLetterValue(move);
        value += GetRockValue(move);
        value += GetVinesValue(move);
        value += GetThornsValue(move);
        value += GetNestValue(move);
        value += GetFlowerValue(move);
        value += GetFrozenValue(move);
        value += GetSnowballValue(move);
        value += GetClayValue(move);
        value += GetCactusValue(move);
        value += GetFireFlyValue(move);
        value += GetDispenserValue(move);
        value += GetObjectiveNeighborsValue(move);

        EvaluationReport.Append("     Total Value: " + value + "\n\n");

        // This write-back is the only result; EvaluateMoves picks the best move by reading it.
        move.Value = value;
    }

    /// <summary>
    /// Maps the match shape to a fixed base score. Any MatchType not listed keeps the value 0.
    /// </summary>
    private static float GetMatchValue(PotentialMatch move)
    {
        MatchType matchType = move.mMatch;
        float value = 0;

        switch (matchType)
        {
            case MatchType.HThree:
                value = 3;
                break;
            case MatchType.VThree:
                value = 3;
                break;
            case MatchType.HFour:
                value = 15;
                break;
            case MatchType.VFour:
                value = 15;
                break;
            case MatchType.HFive:
                value = 50;
                break;
            case MatchType.VFive:
                value = 50;
                break;
            case MatchType.ShapeL:
                value = 25;
                break;
            case MatchType.VertT:
                value = 40;
                break;
            case MatchType.HorzT:
                value = 40;
                break;
        }
        EvaluationReport.Append("     MatchValue = " + value + ": for  a " + move.mMatch + "\n");
        return value;
    }

    /// <summary>
    /// Counts boosted cells that hold a colour tile and are neither locked nor blocked, at 2 points
    /// each. For example, 4 such cells give 8.
    /// </summary>
    private static float BoostedTileValue()
    {
        int numTilesBroken = 0;

        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            if(mLayout.Boosted[i] == true)
            {
                GameTile tile = mLayout.VirtualGrid.GetGameTileAt(i);
                if(mLayout.VirtualGrid.IsLockedOrBlocked(i) == false
                    && tile != null && tile.IsColorTile == true)
                {
                    numTilesBroken++;
                }              
            }
        }

        float value = numTilesBroken * 2;

        EvaluationReport.Append("     BoostedTileValue = " + value + ": for breaking " + numTilesBroken + " tiles.\n");

        return value;
    }
    
    private static float GetSetUpValue()
    {
        float value = 0;

        return value;
    }

    /// <summary>
    /// Works on a copy of the boosted flags with the move's own match cells also set, so
    /// mLayout.Boosted stays unchanged for the scorers that run after this one.
    /// </summary>
    private static float GetTilesDisturbedValue(PotentialMatch move)
    {
        bool[] Boosted = new bool[mLayout.VirtualGrid.Size];
        mLayout.Boosted.CopyTo(Boosted, 0);
        for (int i = 0; i < move.Indices.Count; ++i)
        {
            Boosted[move.Indices[i]] = true;
        }

        //for each col, look for every false position above a true position
        int cascadeCount = 0;
        // For every unboosted cell, walks the same column through higher indices in steps of the
        // grid width and counts the boosted cells found. With width 3, if cell 1 is false, cell 4
        // true and cell 7 false, cell 1 counts 1 and cell 7 counts 0, so the cascade count is 1
        // and the value is 0.5.
        for (int i = 0; i < Boosted.Length; ++i)
        {
            if (Boosted[i] == false)
            {
                int tileAbove = i;
                // A cell is counted once for each unboosted cell that precedes it in its column,
                // so long columns of gaps increase the count quickly.
                while (tileAbove < Boosted.Length)
                {
                    if (Boosted[tileAbove])
                    {
                        cascadeCount++;
                    }
                    tileAbove += mLayout.VirtualGrid.Width;
                }
            }
        }

        float value = cascadeCount * DisturbedTilesPriority;

        EvaluationReport.Append("     DisturbedTilesValue = " + value + ": for a cascade value of " + cascadeCount + " tile spaces.\n");

        return value;
    }

    /// <summary>
    /// Counts boosted, unlocked cells whose tile carries a nonzero Letter. For example, 2 letters
    /// at the default weight give 10.
    /// </summary>
    private static float GetLetterValue(PotentialMatch move)
    {
        int numLetters = 0;

        for (int i = 0; i < mLayout.Boosted.Length; ++i)
        {
            if (mLayout.Boosted[i] == true)
            {
                int index = i;
                // Letters in locked cells are skipped, because breaking the lock takes this hit
                // instead.
                if (mLayout.VirtualGrid.IsUnlocked(index) == false)
                {
                    continue;
                }

                GameTile tile = mLayout.VirtualGrid.GetGameTileAt(index);
                if(tile != null && tile.Letter != 0)
                {
                    numLetters++;
                }
            }
        }

        float value = numLetters * LetterPriority;

        EvaluationReport.Append("     LetterValue = " + value + ": for collecting " + numLetters + " letters.\n");

        return value;
    }

    /// <summary>
    /// Counts only boosted, unlocked tiles whose colour has a collect objective, so a red tile adds
    /// nothing on a level that collects only blue. Three blue tiles with CollectBlue active give 3
    /// × 5 = 15.
    /// </summary>
    private static float GetColorMatchValue(PotentialMatch move)
    {
        int numColorMatches = 0;

        for (int i = 0; i < mLayout.Boosted.Length; ++i)
        {
            if (mLayout.Boosted[i] == true)
            {
                int index = i;
                if (mLayout.VirtualGrid.IsUnlocked(index) == false)
                {
                    continue;
                }

                GameTile tile = mLayout.VirtualGrid.GetGameTileAt(index);
                if (tile == null)
                {
                    continue;
                }

                if (tile.Type == GameTileType.Blue && Globals.Level.Goals.HasObjective(ObjectiveType.CollectBlue) ||
                    tile.Type == GameTileType.Green && Globals.Level.Goals.HasObjective(ObjectiveType.CollectGreen) ||
                    tile.Type == GameTileType.Red && Globals.Level.Goals.HasObjective(ObjectiveType.CollectRed) ||
                    tile.Type == GameTileType.Purple && Globals.Level.Goals.HasObjective(ObjectiveType.CollectPurple) ||
                    tile.Type == GameTileType.Pink && Globals.Level.Goals.HasObjective(ObjectiveType.CollectPink) ||
                    tile.Type == GameTileType.Yellow && Globals.Level.Goals.HasObjective(ObjectiveType.CollectYellow))
                {
                    numColorMatches++;
                }
            }
        }

        float value = numColorMatches * ColorMatchPriority;

        EvaluationReport.Append("     ColorMatchValue = " + value + ": for matching " + numColorMatches + " color tiles.\n");
        return value;
    }

    /// <summary>
    /// Scores drop items in two parts: items hit by the move, and how much nearer the items are
    /// expected to fall to an edge-fall cell. With the DropLetter objective the weight is 20, so
    /// one item hit plus an improvement of 0.5 gives 20 + 0.5 × 20 × 2 = 40.
    /// </summary>
    private static float GetDropLetterValue(PotentialMatch move)
    {
        List<int> items = new List<int>();
        List<int> goals = new List<int>();
        List<int> allIndices = mLayout.VirtualGrid.GetAllIndicesOnBoard();
        for (int i = 0; i < allIndices.Count; ++i)
        {
            int index = allIndices[i];
            GameTile tile = mLayout.VirtualGrid.GetGameTileAt(index);
            // Relies on GameTile's implicit bool conversion, so a missing tile fails this test.
            if (tile && tile.Type == GameTileType.Item)
            {
                items.Add(index);
            }
            // Edge-fall cells are the goals. When there are none, GetGoalImprovements adds nothing
            // for any item.
            if (mLayout.VirtualGrid.IsEdgeFall(index))
            {
                goals.Add(index);
            }
        }
        float goalImprovements = GetGoalImprovements(items, goals, move);

        int numItemsAffected = 0;
        for (int i = 0; i < mLayout.Boosted.Length; ++i)
        {
            if (mLayout.Boosted[i] == true)
            {
                GameTile tile = mLayout.VirtualGrid.GetGameTileAt(i);
                if (tile && tile.Type == GameTileType.Item)
                {
                    numItemsAffected++;
                }
            }
        }

        float value = (numItemsAffected * DropLetterPriority) + (goalImprovements * DropLetterPriority * 2);
        // The logged count adds a whole number of items to a fractional improvement, so it can be
        // non-integer.
        EvaluationReport.Append("     DropLetterValue = " + value + ": for advancing drop tiles " + (numItemsAffected + goalImprovements) + " closer to goals.\n");
        return value;
    }

    /// <summary>
    /// Same goal search as GetDropLetterValue but for strong items. Only the fall improvement is
    /// scored, and items hit by the move add nothing.
    /// </summary>
    private static float GetStrongDropLetterValue(PotentialMatch move)
    {
        List<int> items = new List<int>();
        List<int> goals = new List<int>();
        List<int> allIndices = mLayout.VirtualGrid.GetAllIndicesOnBoard();
        for (int i = 0; i < allIndices.Count; ++i)
        {
            int index = allIndices[i];
            GameTile tile = mLayout.VirtualGrid.GetGameTileAt(index);
            if (tile && tile.Type == GameTileType.ItemStrong)
            {
                items.Add(index);
            }
            if (mLayout.VirtualGrid.IsEdgeFall(index))
            {
                goals.Add(index);
            }
        }
        float goalImprovements = GetGoalImprovements(items, goals, move);

        float value = goalImprovements * StrongDropLetterPriority;
        EvaluationReport.Append("     StrongDropLetterValue = " + value + ": for advancing strong drop tiles " + goalImprovements + " closer to goals.\n");
        return value;
    }

    /// <summary>
    /// Adds the adjacent and boost damage on each rock, capped at that rock's Health so extra hits
    /// count for nothing. A rock with Health 1 that takes 2 adjacent hits and 1 boost hit counts 1,
    /// worth 3, or 15 with ClearRocks.
    /// </summary>
    private static float GetRockValue(PotentialMatch move)
    {
        int damage = 0;

        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            ObstacleTile tiles = mLayout.VirtualGrid.GetObstacleTileAt(i);
            if (tiles != null && tiles.Type == BoardTileType.Block)
            {
                int indexDamage = mLayout.AdjacentDamageAt(i);
                indexDamage += mLayout.BoostDamageAt(i);
                damage += Mathf.Min(tiles.Health, indexDamage);
            }
        }

        float value = damage * RocksPriority;

        EvaluationReport.Append("     RocksValue = " + value + ": for damaging " + damage + " rocks.\n");

        return value;
    }

    /// <summary>
    /// Counts each vine cell hit by direct or boost damage once, whatever the amount. If that cell
    /// holds a letter, the letter's weight is added too, so freeing a lettered vine without the
    /// BreakVines objective scores 4 + 5 = 9.
    /// </summary>
    private static float GetVinesValue(PotentialMatch move)
    {
        int damage = 0;
        int numLettersHit = 0;
        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            ObstacleTile tiles = mLayout.VirtualGrid.GetObstacleTileAt(i);
            if (tiles != null && tiles.Type == BoardTileType.Net)
            {
                int indexDamage = mLayout.DirectDamageAt(i);
                indexDamage += mLayout.BoostDamageAt(i);
                damage += indexDamage > 0 ? 1 : 0;
                GameTile Letter = mLayout.VirtualGrid.GetGameTileAt(i);
                if (indexDamage > 0 && Letter != null && Letter.Letter != 0)
                {
                    numLettersHit++;
                }
            }
        }

        float value = damage * VinesPriority;
        value += numLettersHit * LetterPriority;

        EvaluationReport.Append("     VinesValue = " + value + ": for breaking " + damage
            + " vines, and freeing " + numLettersHit + " letters.\n");

        return value;
    }

    /// <summary>
    /// Each thorn cell hit by adjacent or boost damage counts once, whatever the amount.
    /// </summary>
    private static float GetThornsValue(PotentialMatch move)
    {
        int damage = 0;
        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            ObstacleTile tiles = mLayout.VirtualGrid.GetObstacleTileAt(i);
            if (tiles != null && tiles.Type == BoardTileType.Virus)
            {
                int indexDamage = mLayout.AdjacentDamageAt(i);
                indexDamage += mLayout.BoostDamageAt(i);
                damage += indexDamage > 0 ? 1 : 0;
            }
        }

        float value = damage * ThornsPriority;

        EvaluationReport.Append("     ThornsValue = " + value + ": for damaging " + damage + " thorns.\n");

        return value;
    }

    private static float GetNestValue(PotentialMatch move)
    {
        float value = 0f;

        return value;
    }

    private static float GetFlowerValue(PotentialMatch move)
    {
        // The weight is only used when the flower manager is active; otherwise this returns 0
        // before logging, even on a GrowFlowers level.
        if (Game.Instance.CurrentLevel.FlowerManager.Active == false)
        {
            return 0;
        }

        int water = 0;
        // Counts water tiles touched by adjacent or boost damage, one per tile.
        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            GameTile water0 = mLayout.VirtualGrid.GetGameTileAt(i);
            if (water0 != null && water0.Type == GameTileType.Water)
            {
                int indexDamage = mLayout.AdjacentDamageAt(i);
                indexDamage += mLayout.BoostDamageAt(i);
                water += indexDamage > 0 ? 1 : 0;
            }
        }

        float value = water * FlowerPriority;

        EvaluationReport.Append("     FlowerValue = " + value + ": for collecting " + water + " drops of water.\n");

        return value;
    }

    /// <summary>
    /// Unlike rocks, frozen cells use adjacent and direct damage, not boost damage. The total is
    /// capped at each cell's Health.
    /// </summary>
    private static float GetFrozenValue(PotentialMatch move)
    {
        int damage = 0;

        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            ObstacleTile tiles = mLayout.VirtualGrid.GetObstacleTileAt(i);
            if (tiles != null && tiles.Type == BoardTileType.Frozen)
            {
                int indexDamage = mLayout.AdjacentDamageAt(i);
                indexDamage += mLayout.DirectDamageAt(i);
                damage += Mathf.Min(tiles.Health,indexDamage);
            }
        }

        float value = damage * FrozenPriority;

        EvaluationReport.Append("     FrozenValue = " + value + ": for damaging " + damage + " frozen tiles.\n");

        return value;
    }

    private static float GetSnowballValue(PotentialMatch move)
    {
        int snowballCount = 0;

        // Checks both the source cell and the cell it swaps with, so a snowball in either position
        // is counted. A swap of two snowballs counts 2, which is 100 with the Snowball objective.
        List<int> indices = new List<int>();
        indices.Add(move.Source);
        int destination = mLayout.VirtualGrid.GetIndexRelativeTo(move.Source, move.Swap);
        indices.Add(destination);

        for (int i = 0; i < indices.Count; ++i)
        {
            GameTile snowball = mLayout.VirtualGrid.GetGameTileAt(indices[i]);
            if (snowball != null && snowball.Type == GameTileType.Snowball)
            {
                snowballCount++;
            }
        }

        float value = snowballCount * SnowballPriority;

        EvaluationReport.Append("     SnowballValue = " + value + ": for swapping " + snowballCount + " snowballs.\n");

        return value;
    }

    /// <summary>
    /// Counts boosted cells over a clay deep tile that are neither locked nor blocked. A lock or
    /// block over clay stops the hit from counting.
    /// </summary>
    private static float GetClayValue(PotentialMatch move)
    {
        int clayCount = 0;

        for (int i = 0; i < mLayout.Boosted.Length; ++i)
        {
            if (mLayout.Boosted[i] == true)
            {
                int index = i;
                ObstacleTile deepTile = mLayout.VirtualGrid.GetDeepTileAt(index);
                if (deepTile != null
                    && deepTile.Type == BoardTileType.Clay
                    && mLayout.VirtualGrid.IsLockedOrBlocked(index) == false)
                {
                    clayCount++;
                }
            }
        }

        float value = clayCount * ClayPriority;

        EvaluationReport.Append("     ClayValue = " + value + ": for damaging " + clayCount +" clay tiles.\n");

        return value;
    }

    /// <summary>
    /// Without the Cactus objective, a cactus scores 1 if the move clears more than one cell in the
    /// open run below it, or if the cactus cell is boosted itself. With the objective, the scoring
    /// rewards moving the cactus towards edge-fall cells instead. The sum is then multiplied by the
    /// weight.
    /// </summary>
    private static float GetCactusValue(PotentialMatch move)
    {
        float value = 0.0f;

        bool goalActive = Globals.Level.Goals.HasObjective(ObjectiveType.Cactus); //if it's a goal, treat it differently.
        Direction dir = Direction.down;
        
        List<int> cacti = mLayout.VirtualGrid.GetIndicesOfGameTileType(GameTileType.Cactus);
        for (int i = 0; i < cacti.Count; ++i)
        {
            int cactus = cacti[i];
            // Number of boosted cells in the unblocked run beneath the cactus, from
            // PredictNumDrops.
            int numBonus = PredictNumDrops(cacti[i]);

            if (goalActive)
            {
                // An unboosted cactus with exactly one clear below it moves down one cell, worth
                // 1, plus 1 more if the cell below is edge-fall. With the objective active that is
                // (1 + 1) × 25 = 50.
                if (numBonus == 1 && mLayout.Boosted[cactus] == false)
                {
                    value++;

                    int belowIndex = mLayout.VirtualGrid.GetIndexRelativeTo(cactus, dir);
                    if (mLayout.VirtualGrid.IsEdgeFall(belowIndex) == true)
                    {
                        value++; //Account for items that clear to the bottom because of this Cactus.
                    }
                }

                int destination = mLayout.VirtualGrid.GetIndexRelativeTo(move.Source, move.Swap);
                // When the move swaps the cactus itself, every edge-fall cell in its open run
                // downward adds 1, and the walk stops at the board edge or at the first locked or
                // blocked cell.
                if (move.Source == cactus || destination == cactus)
                {
                    int cacIndex = mLayout.VirtualGrid.GetIndexRelativeTo(cactus, dir);
                    while (mLayout.VirtualGrid.IsOnBoard(cacIndex) && mLayout.VirtualGrid.IsLockedOrBlocked(cacIndex) == false)
                    {
                        if (mLayout.VirtualGrid.IsEdgeFall(cacIndex))
                        {
                            value++; //this is an estimation; the actual value could be higher.
                        }
                        cacIndex = mLayout.VirtualGrid.GetIndexRelativeTo(cacIndex, dir);
                    }
                }
            }

            else if(numBonus > 1 || mLayout.Boosted[cactus] == true)
            {
                value++;
            }
        }

        float cactusValue = value * CactusPriority;

        // value counts scoring events, not distinct cacti; one cactus can add several.
        EvaluationReport.Append("     CactusValue = " + cactusValue + ": for " + (goalActive ? "lowering " : "breaking ") + value + " cacti.\n");

        return cactusValue;
    }

    /// <summary>
    /// Rewards hitting cells next to objective tiles. A boosted, unlocked cell counts if it is one
    /// of those cells. Otherwise the walk goes upward through open cells, and the first such cell
    /// found counts. The HashSet makes each neighbor cell count once, at 3 points, however many
    /// boosted cells lead to it.
    /// </summary>
    private static float GetObjectiveNeighborsValue(PotentialMatch move)
    {
        HashSet<int> fullIndices = new HashSet<int>();

        // With no active objective tiles the list is empty, so the value is 0.
        if (mObjectiveNeighbors.Count > 0)
        {
            Direction dir = Direction.up; //Items fall, so this is fine.

            for (int i = 0; i < mLayout.Boosted.Length; ++i)
            {
                if (mLayout.Boosted[i] == false)
                {
                    continue;
                }

                int index = i;
                if (mLayout.VirtualGrid.IsUnlocked(index) == false)
                {
                    continue;
                }

                if (mObjectiveNeighbors.Contains(index))
                {
                    fullIndices.Add(index);
                }
                else
                {
                    int currentIndex = mLayout.VirtualGrid.GetIndexRelativeTo(index, dir);
                    // The upward walk ends at the board edge or at the first locked or blocked
                    // cell, so neighbors behind an obstacle are not reached.
                    while (mLayout.VirtualGrid.IsOnBoard(currentIndex) && mLayout.VirtualGrid.IsLockedOrBlocked(currentIndex) == false)
                    {
                        if (mObjectiveNeighbors.Contains(currentIndex))
                        {
                            fullIndices.Add(currentIndex);
                            break;
                        }
                        currentIndex = mLayout.VirtualGrid.GetIndexRelativeTo(currentIndex, dir);
                    }
                }
            }
        }

        float indexVal = 3;

        float value = fullIndices.Count * indexVal;

        EvaluationReport.Append("     ObjectiveNeighborValue = " + value
            + ": for affecting " + fullIndices.Count + " tiles around objectives.\n");

        return value;
    }

    /// <summary>
    /// Scores each firefly hit by adjacent or boost damage from three factors: how open its
    /// surroundings are, where its row sits among the other fireflies, and a factor from its health
    /// after the hits. It adds 100 if the hits are predicted to finish all fireflies.
    /// </summary>
    private static float GetFireFlyValue(PotentialMatch move)
    {
        if (FireFlyPriority <= 0.1f)
        {
            return 0f;
        }

        Dictionary<int, int> effectedFireFlies = new Dictionary<int, int>();

        for (int i = 0; i < mLayout.VirtualGrid.Size; ++i)
        {
            ObstacleTile tiles = mLayout.VirtualGrid.GetObstacleTileAt(i);
            if (tiles != null && tiles.Type == BoardTileType.FireFly)
            {
                int indexDamage = mLayout.AdjacentDamageAt(i);
                indexDamage += mLayout.BoostDamageAt(i);
                if (indexDamage > 0)
                {
                    // Add cannot meet a repeated key here, since each grid index is visited once.
                    effectedFireFlies.Add(i, indexDamage);
                }
            }
        }

        EvaluationReport.Append("     FireFlyValueValue for affecting " + effectedFireFlies.Count + " FireFlies...\n");
        float fireFlyVal = 0;
        int FireFliesClearedCount = 0;
        foreach (KeyValuePair<int, int> item in effectedFireFlies)
        {
            float fireFlyEval = 0;

            ObstacleTile fly = mLayout.VirtualGrid.GetObstacleTileAt(item.Key);

            float neighborVal = 0;
           
            int numMatch = 0;
            int numAdjacent = 0;
            
            
            // Two neighborhoods: the ring returned by GetIndicesSurrounding with radius 1, and the
            // directly adjacent cells. Playable cells in each are counted separately.
            List<int> imInFiller = mLayout.VirtualGrid.GetIndicesSurrounding(item.Key, 1, false);
            List<int> imInAdjacentList = mLayout.VirtualGrid.GetIndicesAdjacent(item.Key);

            for(int j = 0; j < imInFiller.Count; j++)
            {
                if (mLayout.VirtualGrid.IsPlayable(imInFiller[j]))
                {
                    numMatch += 1;
                }
            }

            for(int j = 0; j < imInAdjacentList.Count; j++)
            {
                if (mLayout.VirtualGrid.IsPlayable(imInAdjacentList[j]))
                {
                    numAdjacent += 1;
                }
            }

            // Fewer playable neighbors give a higher value. With 4 playable in the ring and 2
            // adjacent, 0.25 + 0.25 = 0.5 and the result is 0.5. A fully open surround can push it
            // to zero or below.
            neighborVal = (numMatch / 16f);
            neighborVal += (numAdjacent / 8f);
            neighborVal = 1 - neighborVal;

            float depthVal = 0;
            int d = 0;
            int r = mLayout.VirtualGrid.GetRowOfIndex(fly.Index);
            // d counts the other tracked fireflies whose row number is less than or equal to this
            // one's.
            for(int i = 0; i < Game.Instance.CurrentLevel.FlyManager.FireFlies.Count; i += 1)
            {
                int index = Game.Instance.CurrentLevel.FlyManager.FireFlies[i];
                if (fly.Index == index)
                {
                    continue;
                }

                int current_r = mLayout.VirtualGrid.GetRowOfIndex(index);
                if(r >= current_r)
                {
                    d += 1;
                }
            }

            // Divides by the total count minus one, kept at least 1 to avoid dividing by zero.
            // With 5 fireflies and d = 2 the value is 0.5. It is inverted when no adjacent cell is
            // playable.
            depthVal = ((float)d) / ((float)Mathf.Max(Game.Instance.CurrentLevel.FlyManager.TotalCount - 1, 1));
            if(numAdjacent == 0)
            {
                depthVal = 1 - depthVal;
            }

            float dmg = 0;
            // The health left after the hits, taken modulo 3, picks the factor. For example,
            // Health 1 and 1 hit give 2, so the factor is 1.5. A result of 0 makes the whole entry
            // negative.
            int healthCheck = ((fly.Health + item.Value) % 3);
            if (healthCheck == 0)
            {
                dmg = -2;
            }
            else if(healthCheck == 1)
            {
                dmg = 1;
            }
            else
            {
                dmg = 1.5f;
            }

            // Tracks the net change in fireflies reaching state 2: one counts up when a firefly
            // enters that state and one counts down when a firefly at Health 2 leaves it. The
            // completion check below uses this count.
            if (fly.Health != 2 && healthCheck == 2)
            {
                FireFliesClearedCount += 1;
            }
            else if(fly.Health == 2 && healthCheck != 2)
            {
                FireFliesClearedCount -= 1;
            }

            // Depth 0.5 and neighbor 0.5 give 7.5 + 7.5 = 15, which becomes 22.5 with the 1.5
            // factor.
            fireFlyEval = depthVal * 15;
            fireFlyEval += neighborVal * 15;
            fireFlyEval *= dmg;

            fireFlyVal += fireFlyEval;

            EvaluationReport.Append("               FireFly at " + item.Key + ": Hits = " 
                + item.Value + ": Depth Value = " + depthVal + " - MatchValue = " + neighborVal + " - Total = " + fireFlyEval + "\n");
        }

        // The bonus applies when the active count plus the net change equals the level's total.
        if (Game.Instance.CurrentLevel.FlyManager.ActiveCount + FireFliesClearedCount == Game.Instance.CurrentLevel.FlyManager.TotalCount)
        {
            EvaluationReport.Append("               FireFly Completion Bonus!\n");

            fireFlyVal += 100f;
        }

        EvaluationReport.Append("     Total FireFlyValue = " + fireFlyVal + "\n");

        return fireFlyVal;
    }

    /// <summary>
    /// For each dispenser not marked Top, counts the playable boosted cells in its column at higher
    /// indices, stopping at the first locked or blocked cell. Locks are checked on the real grid
    /// and boosted flags on the virtual layout. Three cleared cells, an interval of 6 and a payload
    /// of 5 give 3 / 6 × 5 = 2.5; with an interval of 0 or less they give 3 × 5 = 15.
    /// </summary>
    private static float GetDispenserValue(PotentialMatch move)
    {
        float val = 0;
        for(int i = 0; i < Game.Instance.CurrentLevel.Dispensers.Dispensers.Count; i++)
        {
            Dispenser d = Game.Instance.CurrentLevel.Dispensers.Dispensers[i];
            if (d.Top) continue;
            int matchCount = 0;
            for (int index = d.Index + Globals.Grid.Width; index < Globals.Grid.Size;
                index += Globals.Grid.Width)
            {
                if (Globals.Grid.IsLockedOrBlocked(index)) { break; }
                if(Globals.Grid.IsPlayable(index) && mLayout.Boosted[index])
                {
                    matchCount++;
                }
            }

            float payload = GetDispenserPayloadValue(d.PayloadType);

            if (d.PayloadInterval <= 0) {
                val += payload * matchCount;
            }
            else {
                float SpawnratePercentage = ((float)matchCount / (float)d.PayloadInterval);
                val += SpawnratePercentage * payload;
            }
        }

        EvaluationReport.Append("     DispenserValue = " + val + "\n");
        return val;
    }


    /// <summary>
    /// Weights what a dispenser releases: plain colours 2, horizontal or vertical colours 5, and
    /// snow items 20 with the Snowball objective or -10 without it. Any other type gets 15.
    /// </summary>
    private static float GetDispenserPayloadValue(DispenseType type)
    {
        if(type == DispenseType.BlueNormal
            || type == DispenseType.GreenNormal
            || type == DispenseType.PinkNormal
            || type == DispenseType.PurpleNormal
            || type == DispenseType.YellowNormal
            || type == DispenseType.RedNormal)

        {
            return 2;
        }

        if(type == DispenseType.BlueHorizontal
            || type == DispenseType.GreenHorizontal
            || type == DispenseType.PinkHorizontal
            || type == DispenseType.PurpleHorizontal
            || type == DispenseType.YellowHorizontal
            || type == DispenseType.RedHorizontal
            || type == DispenseType.BlueVertical
            || type == DispenseType.GreenVertical
            || type == DispenseType.PinkVertical
            || type == DispenseType.PurpleVertical
            || type == DispenseType.YellowVertical
            || type == DispenseType.RedVertical)
            {
            return 5;
        }

        if(type == DispenseType.SnowMan || type == DispenseType.SnowBall)
        {
            if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Snowball))
            {
                return 20;
            }
            else
            {
                return -10;
            }
        }

        return 15; //These are mega!
    }

    /// <summary>
    /// Called once per EvaluateMoves, after all moves have added their lines.
    /// </summary>
    private static void PrintEvaluation()
    {
        Logger.Log(EvaluationReport.ToString());
    }

    /// <summary>
    /// Builds the neighbor list from the real grid, not a virtual layout, so it reflects the board
    /// before any candidate move. The HashSet removes cells shared by several objective tiles
    /// before the list is made.
    /// </summary>
    private static void FillObjectiveNeighbors()
    {
        HashSet<int> neighborSet = new HashSet<int>();

        //go thru all Grid tiles
        //if they are an objective tile, add to set

        List<int> allIndicies = Globals.Grid.GetAllIndicesOnBoard();
        for (int i = 0; i < allIndicies.Count; ++i)
        {
            int index = allIndicies[i];
            AddObjectiveNeighbors(index, neighborSet);
        }

        mObjectiveNeighbors = new List<int>(neighborSet);
    }

    /// <summary>
    /// Checks the cell against every objective type the level has, and each type looks at its own
    /// layer: the obstacle layer for rocks, vines, thorns and frozen, the game tile for drop items,
    /// water, snowballs and cacti, and the deep layer for clay. Objective types without a case,
    /// such as colour collection or fireflies, add nothing.
    /// </summary>
    private static void AddObjectiveNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        GameTile tile = Globals.Grid.GetGameTileAt(boardIndex);
        ObstacleTile block = Globals.Grid.GetObstacleTileAt(boardIndex);
        ObstacleTile deep = Globals.Grid.GetDeepTileAt(boardIndex);

        IEnumerable<ObjectiveType> values = Utils.GetEnumValues<ObjectiveType>();
        foreach (ObjectiveType type in values)
        {
            if (Globals.Level.Goals.HasObjective(type) == false)
            {
                continue;
            }

            switch (type)
            {
                case ObjectiveType.ClearRocks:
                    {
                        if (block != null && block.Type == BoardTileType.Block)
                        {
                            AddRockNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.BreakVines:
                    {
                        if (block != null && block.Type == BoardTileType.Net)
                        {
                            AddVineNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.ClearThorns:
                    {
                        if (block != null && block.Type == BoardTileType.Virus)
                        {
                            AddThornNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.DropLetter:
                    {
                        if (tile != null && tile.Type == GameTileType.Item)
                        {
                            AddDropLetterNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.StrongDropLetter:
                    {
                        if (tile != null && tile.Type == GameTileType.ItemStrong)
                        {
                            AddDropLetterNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.GrowFlowers:
                    {
                        if (tile != null && tile.Type == GameTileType.Water)
                        {
                            AddWaterNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.Frozen:
                    {
                        if (block != null && block.Type == BoardTileType.Frozen)
                        {
                            AddFrozenNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.Snowball:
                    {
                        if (tile != null && tile.Type == GameTileType.Snowball)
                        {
                            AddSnowballNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.Clay:
                    {
                        if (deep != null && deep.Type == BoardTileType.Clay)
                        {
                            AddClayNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }

                case ObjectiveType.Cactus:
                    {
                        if (tile != null && tile.Type == GameTileType.Cactus)
                        {
                            AddCactusNeighbors(boardIndex, neighborSet);
                        }
                        break;
                    }
            }
        }
    }

    private static void AddRockNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex));
    }

    /// <summary>
    /// Uses radius 2 but skips cells whose game tile matches the type of the tile under the vine.
    /// If the vine cell has no game tile, nothing is added.
    /// </summary>
    private static void AddVineNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        GameTile tile = Globals.Grid.GetGameTileAt(boardIndex);
        if (tile == null) { return; }

        GameTileType tileType = tile.Type;
        List<int> indices = Globals.Grid.GetIndicesSurrounding(boardIndex, 2);

        for (int i = 0; i < indices.Count; ++i)
        {
            int index = indices[i];
            GameTile neighborTile = Globals.Grid.GetGameTileAt(index);

            if (neighborTile != null && neighborTile.Type == tileType)
            {
                continue;
            }
            neighborSet.Add(index);
        }
    }

    private static void AddThornNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex)); 
    }

    private static void AddWaterNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex));
    }

    private static void AddDropLetterNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex));
    }

    private static void AddFrozenNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex));
    }

    /// <summary>
    /// Snowballs, like vines, use radius 2; the other objectives use radius 1 or the default.
    /// </summary>
    private static void AddSnowballNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex,2));
    }

    private static void AddClayNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex, 1));
    }

    private static void AddCactusNeighbors(int boardIndex, HashSet<int> neighborSet)
    {
        neighborSet.UnionWith(Globals.Grid.GetIndicesSurrounding(boardIndex, 1));
    }

    /// <summary>
    /// After this the field is null, so GetObjectiveNeighborsValue would fail if called before the
    /// next FillObjectiveNeighbors.
    /// </summary>
    private static void ClearObjectiveNeighbors()
    {
        mObjectiveNeighbors.Clear();
        mObjectiveNeighbors = null;
    }

    /// <summary>
    /// Each item adds a value from 0 to 1: the share of the distance to its nearest edge-fall goal
    /// that the predicted fall removes. An item 4 steps from its goal that is predicted to end 2
    /// steps away adds 2 / 4 = 0.5. An item already on a goal adds 0.
    /// </summary>
    private static float GetGoalImprovements(List<int> sources, List<int> goals, PotentialMatch move)
    {
        float totalImprovement = 0;
        for (int i = 0; i < sources.Count; ++i)
        {
            int source = sources[i];
            int sourceIndex = source;
            int destination = mLayout.VirtualGrid.GetIndexRelativeTo(move.Source, move.Swap);
            // An item sitting on either swapped cell is measured from the other cell, because the
            // swap moves it there.
            if (move.Source == source)
            {
                sourceIndex = destination;
            }
            else if (destination == source)
            {
                sourceIndex = move.Source;
            }
            // Starting at the grid size means the first goal closer than that becomes the nearest.
            // If no goal is closer, goalMinDist stays -1 and the item is skipped.
            int shortestDist = mLayout.VirtualGrid.Size;
            int goalMinDist = -1;
            for (int j = 0; j < goals.Count; ++j)
            {
                int d = mLayout.VirtualGrid.GetOrthogonalDistanceBetween(sourceIndex, goals[j]);
                if (d < shortestDist)
                {
                    shortestDist = d;
                    goalMinDist = goals[j];
                }
            }
            if (goalMinDist != -1)
            {
                // The predicted fall starts from the item's listed index, not the swap-adjusted
                // one.
                int predictedIndex = PredictFinalLocation(source);
                int distFromSource = mLayout.VirtualGrid.GetOrthogonalDistanceBetween(predictedIndex, goalMinDist);
                // Clamped at 0 so a fall that ends farther from the goal never subtracts, and the
                // divisor is kept at least 1 for items already on a goal.
                float sizeDifference = (float)System.Math.Max(shortestDist - distFromSource, 0) / (float)System.Math.Max(shortestDist, 1);
                totalImprovement += sizeDifference;
            }
        }
        return totalImprovement;
    }

    /// <summary>
    /// Steps down once per predicted clear beneath the cell. For example, 2 clears below index i
    /// end two rows lower.
    /// </summary>
    private static int PredictFinalLocation(int index)
    {
        int dropDist = PredictNumDrops(index);
        int checkFinal = index;
        Direction dir = Direction.down; //item and strong items only
        for (int i = 0; i < dropDist; ++i)
        {
            checkFinal = mLayout.VirtualGrid.GetIndexRelativeTo(checkFinal, dir);
        }
        return checkFinal;
    }

    /// <summary>
    /// Walks down from the cell below through open cells and counts the boosted ones, stopping at
    /// the board edge or at the first locked or blocked cell. For example, boosted, clear, boosted
    /// and then a blocked cell give 2.
    /// </summary>
    private static int PredictNumDrops(int index)
    {
        Direction dir = Direction.down; //item and strong items only
        int numClears = 0;
        int current = mLayout.VirtualGrid.GetIndexRelativeTo(index, dir);
        while (mLayout.VirtualGrid.IsOnBoard(current) && mLayout.VirtualGrid.IsLockedOrBlocked(current) == false)
        {
            if (mLayout.Boosted[current])
            {
                numClears++;
            }
            current = mLayout.VirtualGrid.GetIndexRelativeTo(current, dir);
        }
        return numClears;
    }
}
