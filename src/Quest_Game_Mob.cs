/*
 * Makes a mob pulse in size and height with the music beat once initMobControl has supplied the
 * audio source, beat length and start time.
 */
using UnityEngine;

public class Quest_Game_Mob : MonoBehaviour {
	
	AudioSource AS;
	float startTime;
	float mpb;
	float tension=0.2f;
	float tScale = 0.05f;
	float tPos = 50.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Application.loadedLevelName == "scene_Quest_Game"
			&& AS != null && startTime < AS.time)
		{
			
			
			// 이러 저리 업데이트 해주어서 커졌다 작아졌다.
			float temp = Mathf.Abs((AS.time%(mpb*2))-mpb)/mpb;
			// temp is a triangle wave over two beats: 1 on even beats and 0 on odd ones; mpb 0.5
			// at time 0.75 gives 0.5.
			float temp2 = temp*tScale*tension+1.01f;
			float temp3 = temp*tPos*tension;
			transform.localScale = new Vector3(temp2,temp2,1.0f);
			transform.position = new Vector3(transform.position.x,temp3-50.0f,transform.position.z);
		}
	}
	
	public void initMobControl(AudioSource inputAS,float inputMPB,float inputStartTime){
		AS = inputAS;
		mpb = inputMPB;
		startTime = inputStartTime;
	}
	
	public void setTension(float t)
	{
		// t from 0 to 100 maps to 0.05 to 1.0; 50 gives 0.525.
		tension = 0.05f+t/100.0f * 0.95f;
	}
	
	
}
