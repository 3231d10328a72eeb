/*
 * Four action callbacks hand control to the player when an npc runs them. Two start a dialogue
 * with the npc, one using the npc data's offenceDialog and one using a configured id; one makes
 * the player fight, and one kills the player. All but the last switch the music to the normal
 * track.
 */
using FullInspector;

namespace NPCCallbacks
{
    public class PlayerOffence : NPCActionCallback
    {
        #region implemented abstract members of NPCAction

        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.StartDialogue(n.Data.offenceDialog, n);
            BehaviourSingleton<MusicPlayer>.instance.PlayNormalTrack();
        }

        #endregion
    }
    
    public class PlayerOffenceCustom : NPCActionCallback
    {
        /// <summary>
        /// Dialogue id passed to StartDialogue in place of the npc's offenceDialog, set per action.
        /// </summary>
        public string CustomDialogId;
        
        #region implemented abstract members of NPCAction

        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.StartDialogue(CustomDialogId, n);
            BehaviourSingleton<MusicPlayer>.instance.PlayNormalTrack();
        }

        #endregion
    }
    
    public class PlayerFight : NPCActionCallback
    {
        #region implemented abstract members of NPCAction

        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.Fight();
            BehaviourSingleton<MusicPlayer>.instance.PlayNormalTrack();
        }

        #endregion
    }
    
    public class PlayerDead : NPCActionCallback
    {
        #region implemented abstract members of NPCAction

        public override void Run(Npc n, NPCAction a)
        {
            BehaviourSingleton<Player>.instance.Dead();
        }

        #endregion
    }
}
