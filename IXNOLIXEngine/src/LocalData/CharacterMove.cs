namespace IXNOLIX.Engine.LocalData
{
    /// <summary>
    /// Move unlock indices that the save game migrations and the story's collection rewards test
    /// and grant. Each value is the slot of that move in its hero's own Move list; -1 is a move
    /// with no unlock bit, always unlocked.
    /// </summary>
    public enum CharacterMove
    {
        // Paul's ten combo punches, and the move they earn together (as DojoBehaviour grants it).
        FlySquiggleGForm = -1,
        FirstPunch = -1,
        QCFPunch = -1,
        TripleKick = 0,
        Dash = 1,
        HighSwing = 2,
        MediumSwing = 3,
        GFormPunch = 4,
        AttitudeAdjustment = 5,
        LowSwing = 6,
        DivineWind = 12,

        // Provie's six dance moves, and the move they earn together. Robo Rudy's jetpack shares
        // Jetpack's slot.
        SecondKick = 11,
        Jetpack = 23,
        IlluminatiBeam = 16,
        ProvieHoldDown = 14,
        ProvieHoldMid = 13,
        ScatteringToGeom = 15,
        SixthY = 22,

        // Completionist rewards: every Bookface book (Alex), every comic (Bruno), every food shop (Mike).
        CompletionistAlex = 15,
        CompletionistBruno = 24,
        CompletionistMike = 4,

        // The same rewards as the story grants them, and Robo Rudy's taunt for all his parts.
        HeroJumpKickMike = CompletionistMike,
        BrunoEvade = CompletionistBruno,
        HeroTaunt3 = Jetpack,

        // Glen's reward for every record: the slot after his own moves.
        WD40 = 26,
    }
}
