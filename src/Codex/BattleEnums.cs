namespace Codex
{
    /// <summary>
    /// The marker nodes of a guardian model a 2D overlay is placed on. Head/Center/Foot/Face are
    /// the model's null_a..null_d children (BattleStageUtils.NullPartsDic); HpGauge is the point
    /// an enemy's hp gauge is drawn at.
    /// </summary>
    public enum NullPartsType
    {
        Head,
        Center,
        Foot,
        Face,
        HpGauge,
    }

    /// <summary>Life state a guardian's hp gauge reports: Dying once the bar falls under GuardianController.GuardianDyingHpPer.</summary>
    public enum GuardianDeadOrAliveState
    {
        Alive,
        Dying,
        Dead,
    }

    /// <summary>Size class of a guardian model by its head-to-foot height (ScreenGuardianCamera.GetGuardianSizeInfo).</summary>
    public enum GuardianSize
    {
        Small,
        Middle,
        Large,
        ExtraLarge,
    }

    /// <summary>Whether GuardianController is waiting on a motion clip it started.</summary>
    public enum MotionState
    {
        None,
        Playing,
    }

    /// <summary>Kind of bonus a result reward was earned by; picks its badge on the result screen.</summary>
    public enum BattleRewardType
    {
        DROP,
        CLEAR,
        FIRST_CLEAR,
        HOST,
        NO_CONTINE,
        SPEED_CLEAR,
        FIRST_SPEED_CLEAR,
    }

    /// <summary>
    /// Element compatibility of an ability against a target, as StaticDataExt.Compatibility
    /// returns it: the target takes more (1), the same (2) or less (3) than normal damage.
    /// </summary>
    public static class GuardianAffinityDefine
    {
        public const int ADVANTAGE = 1;
        public const int NORMAL = 2;
        public const int DISADVANTAGE = 3;
    }

    /// <summary>Target marker settings.</summary>
    public static class Target
    {
        public static class Compatibility
        {
            /// <summary>The tint a marker shows when no ability is being aimed.</summary>
            public const int Default = GuardianAffinityDefine.NORMAL;
        }
    }
}
