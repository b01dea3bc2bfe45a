namespace jalraren.battle
{
    /// <summary>
    /// クリア条件を表します。
    /// </summary>
    public enum clear_rule_e
    {
        /// <summary>
        /// 全モンスタークリア
        /// </summary>
        CLEAR_RULE_ALL,
        /// <summary>
        /// 討伐対象モンスタークリア
        /// </summary>
        CLEAR_RULE_BOSSABORT,
        /// <summary>
        /// 討伐対象モンスター必須
        /// </summary>
        CLEAR_RULE_BOSSONLY,
    }
}
