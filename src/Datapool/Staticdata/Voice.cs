/*
 * One voice record keyed by ID, holding a string per cue together with an _eng string, an int wait
 * and an _eng int wait. Fifteen cues follow this four-property pattern, and cv is the only string
 * outside it. Members appear in alphabetical order, so a cue's four properties are not always
 * adjacent. Every property is a plain auto-property, so unset strings read null and unset waits
 * read 0, and no validation links a string to its wait.
 */
namespace Datapool.Staticdata
{
    public class Voice
    {
        public Voice()
        {
        }

        public int ID
        {
            get; set;
        }

        /// <summary>
        /// attack_a, attack_a_eng, attack_a_wait and attack_a_wait_eng form one cue; every other
        /// cue except cv repeats this quartet under its own prefix.
        /// </summary>
        public string attack_a
        {
            get; set;
        }

        public string attack_a_eng
        {
            get; set;
        }

        /// <summary>
        /// The wait is an independent int per variant, so the base and _eng lines can carry
        /// different values; nothing here keeps them equal.
        /// </summary>
        public int attack_a_wait
        {
            get; set;
        }

        /// <summary>
        /// Like every _wait_eng, this defaults to 0 when the source data omits it.
        /// </summary>
        public int attack_a_wait_eng
        {
            get; set;
        }

        public string attack_b
        {
            get; set;
        }

        public string attack_b_eng
        {
            get; set;
        }

        public int attack_b_wait
        {
            get; set;
        }

        public int attack_b_wait_eng
        {
            get; set;
        }

        public string attack_c
        {
            get; set;
        }

        public string attack_c_eng
        {
            get; set;
        }

        public int attack_c_wait
        {
            get; set;
        }

        public int attack_c_wait_eng
        {
            get; set;
        }

        public string buf
        {
            get; set;
        }

        public string buf_eng
        {
            get; set;
        }

        public int buf_wait
        {
            get; set;
        }

        public int buf_wait_eng
        {
            get; set;
        }

        public string crushing
        {
            get; set;
        }

        public string crushing_eng
        {
            get; set;
        }

        public int crushing_wait
        {
            get; set;
        }

        public int crushing_wait_eng
        {
            get; set;
        }

        /// <summary>
        /// cv has no _eng, _wait or _wait_eng siblings, unlike every other string property in this
        /// record.
        /// </summary>
        public string cv
        {
            get; set;
        }

        public string dead_enemy
        {
            get; set;
        }

        public string dead_enemy_eng
        {
            get; set;
        }

        public int dead_enemy_wait
        {
            get; set;
        }

        public int dead_enemy_wait_eng
        {
            get; set;
        }

        public string dead_player
        {
            get; set;
        }

        public string dead_player_eng
        {
            get; set;
        }

        public int dead_player_wait
        {
            get; set;
        }

        public int dead_player_wait_eng
        {
            get; set;
        }

        public string gacha
        {
            get; set;
        }

        public string gacha_eng
        {
            get; set;
        }

        public int gacha_wait
        {
            get; set;
        }

        public int gacha_wait_eng
        {
            get; set;
        }

        /// <summary>
        /// hit's _eng and wait properties come after the hit_b group because of the alphabetical
        /// ordering, so editing the hit cue means touching both places.
        /// </summary>
        public string hit
        {
            get; set;
        }

        public string hit_b
        {
            get; set;
        }

        public string hit_b_eng
        {
            get; set;
        }

        public int hit_b_wait
        {
            get; set;
        }

        public int hit_b_wait_eng
        {
            get; set;
        }

        /// <summary>
        /// These three finish the hit cue that begins above the hit_b group.
        /// </summary>
        public string hit_eng
        {
            get; set;
        }

        public int hit_wait
        {
            get; set;
        }

        public int hit_wait_eng
        {
            get; set;
        }

        public string normal_attack
        {
            get; set;
        }

        public string normal_attack_eng
        {
            get; set;
        }

        public int normal_attack_wait
        {
            get; set;
        }

        public int normal_attack_wait_eng
        {
            get; set;
        }

        public string pop
        {
            get; set;
        }

        public string pop_eng
        {
            get; set;
        }

        public int pop_wait
        {
            get; set;
        }

        public int pop_wait_eng
        {
            get; set;
        }

        public string sp
        {
            get; set;
        }

        public string sp_eng
        {
            get; set;
        }

        public int sp_wait
        {
            get; set;
        }

        public int sp_wait_eng
        {
            get; set;
        }

        public string start_a
        {
            get; set;
        }

        public string start_a_eng
        {
            get; set;
        }

        public int start_a_wait
        {
            get; set;
        }

        public int start_a_wait_eng
        {
            get; set;
        }

        public string start_b
        {
            get; set;
        }

        public string start_b_eng
        {
            get; set;
        }

        public int start_b_wait
        {
            get; set;
        }

        public int start_b_wait_eng
        {
            get; set;
        }
    }

}
