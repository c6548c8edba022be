/*
 * Plays short beat-timed sprite animations on a shared group of SD characters. initCharAnim stores
 * the character list and the time per beat, then builds a fixed table of six four-frame
 * animations; it must run before playAnim, which only starts the animLoop coroutine. animLoop
 * steps through eight frames, one per beat, and on each frame pushes the same body and effect
 * sprite numbers and flip state to every character in the list. Animation numbers are positions in
 * that table, so a number outside 0 to 5 throws when the first frame is applied to a character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class Quest_Game_CharAnim : MonoBehaviour {

	List<Quest_Game_SDChar> charObjectList;
	float musicMPB;
	
	
	//Sprite 번호 / 번쩍이는지
	private class frame{
		public int body;
		public int front1;
		public int front2;
		public int back;
		
		public frame(int a,int b,int c,int d){
			body = a;
			front1 = b;
			front2 = c;
			back = d;
		}
	};
	
	
	//애니메이션 index / sprite 번호 및 번쩍이는거
	private class animationSet{
		
		public int id;
		/// <summary>
		/// animLoop reads this with index framecount % 4, so it needs at least four entries.
		/// </summary>
		public List<frame> frameList;
		
		//총 4개의 프레임.
		public animationSet(int inputid){
			id = inputid;
			frameList = new List<frame>();
		}
		
		public animationSet(int inputid, List<frame> inputframelist){
			id = inputid;
			frameList = inputframelist;
		}
	}; 
	
	/// <summary>
	/// animLoop indexes this by position, not by id; initAnimList adds the sets in id order 0 to 5
	/// so the two match.
	/// </summary>
	List<animationSet> animationList;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	List<animationSet> XMLReadFile(string fileName)
	{
		AssetBundle AB = AssetBundleManager.getAssetBundle("script.unity3d", 1);
		
		TextAsset table = AB.Load(fileName) as TextAsset;
		
		CommonFunc.DebugLOG(fileName);
		StringReader stringReader = new StringReader (table.text);
		stringReader.Read();
		
		XmlReader xmlReader = XmlReader.Create (stringReader);
		XmlDocument xmlDoc = new XmlDocument ();
		
		xmlDoc.Load (xmlReader);
		
		//xml 읽기
		XmlElement xmlRoot = xmlDoc.DocumentElement;
		XmlNodeList xmlList = xmlRoot.ChildNodes;
		
		List<animationSet> elements = new List<animationSet>();
		
		//1차루프
		foreach (XmlNode xn1th in xmlList) {
			
			XmlNodeList xmlList2 = xn1th.ChildNodes;
			
			foreach (XmlNode xn2th in xmlList2) {
			}
				
		}
		
		return elements;
	}
	
	void initAnimList()
	{
		animationList = new List<animationSet>();
		
		//좌우 흔들림
		animationSet a = new animationSet(0);
		a.frameList.Add(new frame(1,99,99,99));
		a.frameList.Add(new frame(15,99,99,99));
		a.frameList.Add(new frame(1,99,99,99));
		a.frameList.Add(new frame(15,99,99,99));
		
		//상하 흔들림
		animationSet b = new animationSet(1);
		b.frameList.Add(new frame(1,99,99,99));
		b.frameList.Add(new frame(16,99,99,99));
		b.frameList.Add(new frame(1,99,99,99));
		b.frameList.Add(new frame(16,99,99,99));
		
		//좌우회전
		animationSet c = new animationSet(2);
		c.frameList.Add(new frame(1,99,99,99));
		c.frameList.Add(new frame(17,99,99,99));
		c.frameList.Add(new frame(1,99,99,99));
		c.frameList.Add(new frame(17,99,99,99));
		
		//좌우 흔들림 번개
		animationSet d = new animationSet(3);
		d.frameList.Add(new frame(6,99,99,99));
		d.frameList.Add(new frame(7,99,99,99));
		d.frameList.Add(new frame(6,99,99,99));
		d.frameList.Add(new frame(7,99,99,99));
		
		//뽀드득
		
		animationSet g = new animationSet(4);
		
		g.frameList.Add(new frame(7,99,99,99));
		g.frameList.Add(new frame(3,99,99,99));
		g.frameList.Add(new frame(7,99,99,99));
		g.frameList.Add(new frame(3,99,99,99));
		
		//Miss나올때
		animationSet h = new animationSet(5);
		h.frameList.Add(new frame(6,99,99,99));
		h.frameList.Add(new frame(5,7,99,99));
		h.frameList.Add(new frame(6,99,99,99));
		h.frameList.Add(new frame(5,7,99,99));
		
		
		// Add order sets each animation's index; set g must stay fifth because animLoop gives
		// number 4 its own vertical bounce.
		animationList.Add(a);
		animationList.Add(b);
		animationList.Add(c);
		animationList.Add(d);
		animationList.Add(g);
		animationList.Add(h);
	}

	public void initCharAnim(List<Quest_Game_SDChar> inputCharList,float inputMPB)
	{
		charObjectList = inputCharList;
		musicMPB = inputMPB;
		initAnimList();
	}
	
	public void playAnim(int animNum)
	{
		// Started by name, so each call runs its own loop, and overlapping calls write to the same
		// characters.
		StartCoroutine("animLoop",animNum);
		return;
	}
	
	IEnumerator animLoop(int inputAnimNum)
	{
		CommonFunc.DebugLOG("start anim"+inputAnimNum);
		int framecount = 0;
		float startTime = Time.time;
		
		switch(inputAnimNum)
		{
			//4번 스파크는 메트로놈 전용
			case 4 :
				while(framecount < 8)
				{
					// Frame k is due once more than k beats have passed since the start. With
					// musicMPB 0.5, frames fire just after 0, 0.5 … 3.5 seconds, and frame 0 waits
					// for the next game frame because Time.time has not moved yet. A due frame is
					// applied without yielding, so after a stall several late frames run in one
					// game frame.
					if(startTime+framecount*musicMPB < Time.time)
					{
						float xx = startTime+framecount*musicMPB;
						
						foreach(Quest_Game_SDChar charNode in charObjectList)
						{
							if(framecount%2 == 0)
							{
								// Even frames raise each character by 15 and odd frames lower it
								// by 15, so each pair cancels and the eight frames end at the
								// start height.
								charNode.addPosition(new Vector3(0,15,0));
							}
							else
							{
								charNode.addPosition(new Vector3(0,-15,0));
							}
							
							// framecount / 2 switches the flip every two frames: frames 0-1 and
							// 4-5 use 0, frames 2-3 and 6-7 use 1.
							if((framecount/2)%2 == 0)
							{
								charNode.setFlip (0);
							}
							else
							{
								charNode.setFlip (1);
							}
							
							// The four-entry frame list is played twice across the eight frames.
							charNode.setBody(animationList[inputAnimNum].frameList[framecount%4].body);
							charNode.setFrontEffect(animationList[inputAnimNum].frameList[framecount%4].front1);
							charNode.setFront2Effect(animationList[inputAnimNum].frameList[framecount%4].front2);
							charNode.setBackEffect(animationList[inputAnimNum].frameList[framecount%4].back);
						}
						framecount++;
					}
					else{
						yield return null;
					}
				}
				break;
			default :
				while(framecount < 8)
				{
					if(startTime+framecount*musicMPB < Time.time)
					{
						float xx = startTime+framecount*musicMPB;
						
						foreach(Quest_Game_SDChar charNode in charObjectList)
						{
							// Same flip pattern as case 4, without the position change.
							if((framecount/2)%2 == 0)
							{
								charNode.setFlip (0);
							}
							else
							{
								charNode.setFlip (1);
							}
							
							charNode.setBody(animationList[inputAnimNum].frameList[framecount%4].body);
							charNode.setFrontEffect(animationList[inputAnimNum].frameList[framecount%4].front1);
							charNode.setFront2Effect(animationList[inputAnimNum].frameList[framecount%4].front2);
							charNode.setBackEffect(animationList[inputAnimNum].frameList[framecount%4].back);
						}
						framecount++;
					}
					else{
						yield return null;
					}
				}
				break;
		}
		yield break;
	}
}
