/*
 * One page of an adventure script as read from JSON. ADVController fills its missing arrays and
 * texts.
 */
using UnityEngine;
namespace Codex
{
    public class ADVData
    {
        public int ID;
        /// <summary>
        /// A nonzero value is taken as a 1-based page ID to continue from.
        /// </summary>
        public int jump;
        public string[] command;
        public string[] command_usepicture;
        public int[] chara_id;
        public int[] lighting;
        public int[] chara_faceid;
        public int flame_position;
        public int voice;
        public string name;
        public string name_eng;
        public string message;
        public string message_eng;
        public string[] select;
        public string[] select_eng;
        public int[] selectjump;
        public int open_quest;

    }
}
