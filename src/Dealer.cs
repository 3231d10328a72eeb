using UnityEngine;

public class Dealer : MonoBehaviour {
	private Npc m_Npc;
	public float GodMoodEffect = 50;
	public float BadMoodEffect = 50;
	// Use this for initialization
	void Start () {
		Yarn.Unity.Example.ExampleDialogueUI.CommandEvent += OnMessageEventHandler;
		m_Npc = GetComponent<Npc>();
	}

	void OnDestroy () {
		Yarn.Unity.Example.ExampleDialogueUI.CommandEvent -= OnMessageEventHandler;
	}

	private void OnMessageEventHandler(string command,string[] args)
	{
		switch(command)
		{
		// Yarn command that opens this dealer's shop window, when he is the one talked to.
		case "show_dealer_inventory":
			if (BehaviourSingleton<Player>.instance.Interlocutor == m_Npc)
				BehaviourSingleton<SceneGui>.instance.ShowNpcShopWindow(m_Npc);
			break;
		}
	}

}
