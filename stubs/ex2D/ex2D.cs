// Stand-in for the ex2D 2D sprite plug-in (exAtlas, exSprite, exSpriteAnimation, namespace ex2D.Detail):
// plain state holders that draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace ex2D.Detail {
}

// A sprite atlas: the names of its sprites, by index.
public class exAtlas : Object {
	public List<string> spriteNames = new List<string>();

	public int GetIndexByName(string name) {
		return spriteNames.IndexOf(name);
	}
}

public class exSprite : MonoBehaviour {
	public exAtlas atlas;
	public int index;

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset) {
		this.atlas = atlas;
		this.index = index;
	}
}

public class exSpriteAnimation : MonoBehaviour {
	public string playing;

	public void Play(string name) {
		playing = name;
	}
}
