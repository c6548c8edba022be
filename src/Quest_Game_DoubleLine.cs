using UnityEngine;

public class Quest_Game_DoubleLine : MonoBehaviour {

	public SpriteRenderer[] doubleLineImage;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Returns the inspector-assigned array itself, not a copy.
	/// </summary>
	public SpriteRenderer[] getDoubleLineImage(){
		return doubleLineImage;
	}
}
