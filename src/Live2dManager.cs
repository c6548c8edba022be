/*
 * Places up to seven character displays, each either a Live2D model or a PNG image, at separate
 * points in the scene, and films each one with its own orthographic camera into a 512-pixel render
 * texture. Each create method claims the lowest free slot number and builds the camera and texture
 * through createCharObject. It then adds the character and records all three in live2dObjectList.
 * Callers keep the slot number returned through uniqueNum and pass it to the getters and to
 * destroyLive2dObject, which frees that number for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class Live2dManager: MonoBehaviour {
    public GameObject live2dPrefeb;
    public GameObject pngPrefab;

    /// <summary>
    /// One slot's record: its number, its camera object, its character object and the texture that
    /// camera renders to.
    /// </summary>
    protected struct charObjectStruct {
        public int uniqueNumber;
        public GameObject Camera;
        public GameObject charObject;
        public RenderTexture rendererTex;
    }

    /// <summary>
    /// Slot positions indexed by slot number, set 1000 units apart along x. The length matches the
    /// loop bound of 7 in both create methods.
    /// </summary>
    protected Vector3[] objectPosArray = new Vector3[] {
            new Vector3(0, 0, -1000),
            new Vector3(1000, 0, -1000),
            new Vector3(2000, 0, -1000),
            new Vector3(3000, 0, -1000),
            new Vector3(4000, 0, -1000),
            new Vector3(5000, 0, -1000),
            new Vector3(6000, 0, -1000)
    };
    protected List<charObjectStruct> live2dObjectList = new List<charObjectStruct>();


    public bool createPNGObject(int card_id, GameObject gameObj, out int uniqueNum) {
        uniqueNum = -1;
        // Takes the lowest number from 0 to 6 that is not yet in the list; with 0 and 2 used, slot
        // 1 is chosen.
        for (int i = 0; i < 7; i++) {
            // 空いてるユニーク番号
            if (!live2dObjectList.Exists(x => x.uniqueNumber == i)) {
                uniqueNum = i;
                break;
            }
        }
        if (uniqueNum == -1) {
            return false;
        }
        charObjectStruct cos = createCharObject(card_id, uniqueNum);

        GameObject character = (GameObject)Object.Instantiate(pngPrefab);
        character.transform.parent = transform;
        // Places the image 257 units below the slot point.
        character.transform.position = objectPosArray[uniqueNum] + new Vector3(0.0f, -257f, 0.0f);
        character.GetComponent<CommonCharacterPNG>().initPNGChar(card_id, "1", "1");
        cos.charObject = character;
        live2dObjectList.Add(cos);
        return true;
    }

    public bool createLive2DObject(int card_id, GameObject gameObj, out int uniqueNum) {
        uniqueNum = -1;
        for (int i = 0; i < 7; i++) {
            // 空いてるユニーク番号
            if (!live2dObjectList.Exists(x => x.uniqueNumber == i)) {
                uniqueNum = i;
                break;
            }
        }
        if (uniqueNum == -1) {
            return false;
        }
        charObjectStruct cos = createCharObject(card_id, uniqueNum);

        GameObject character = (GameObject)Object.Instantiate(live2dPrefeb);
        character.transform.parent = transform;
        character.transform.Rotate(0.0f, 0.0f, 180.0f);
        character.transform.position = objectPosArray[uniqueNum];
        // Initialisation runs as a coroutine, so the model may still be loading when this method
        // returns true.
        StartCoroutine(character.GetComponent<LAppModel>().InitLive2D(card_id, gameObj));
        cos.charObject = character;
        live2dObjectList.Add(cos);
        return true;
    }

    protected charObjectStruct createCharObject(int card_id, int uniqueNum) {
        charObjectStruct cameraStruct = new charObjectStruct();

        // テクスチャ作成
        float scale = 1.0f;
        float texSize = 512 * scale;
        RenderTexture tex = new RenderTexture((int)texSize, (int)texSize, 24);
        tex.name = card_id + "_rendererTexture";
        tex.enableRandomWrite = true;

        GameObject cameraObj = new GameObject(card_id + "_camera");
        // The camera sits 100 units from the slot along z and is turned 180 degrees about y to
        // look back at it.
        cameraObj.transform.position = objectPosArray[uniqueNum] + new Vector3(0, 0, 100);
        cameraObj.transform.Rotate(0.0f, 180.0f, 0.0f);
        cameraObj.transform.parent = transform;
        Camera camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        // A half-height of 256 gives a 512-unit view, so one scene unit matches one pixel of the
        // 512-pixel texture.
        camera.orthographicSize = 256.0f;
        camera.targetTexture = tex;
        camera.clearFlags = CameraClearFlags.Skybox;
        camera.backgroundColor = new Color(49, 77, 121, 0);
        camera.pixelRect = new Rect(0f, 0f, texSize, texSize);

        cameraStruct.uniqueNumber = uniqueNum;
        cameraStruct.Camera = cameraObj;
        cameraStruct.charObject = null;
        cameraStruct.rendererTex = tex;
        return cameraStruct;
    }

    public RenderTexture getRendererTexture(int uniqueNum) {
        // If no record has this number, Find returns a default struct, so the result is null.
        return live2dObjectList.Find(x => x.uniqueNumber == uniqueNum).rendererTex;
    }

    public LAppModel getLAppModel(int uniqueNum) {
        return live2dObjectList.Find(x => x.uniqueNumber == uniqueNum).charObject.GetComponent<LAppModel>();
    }

    public CommonCharacterPNG getCCPNG(int uniqueNum) {
        return live2dObjectList.Find(x => x.uniqueNumber == uniqueNum).charObject.GetComponent<CommonCharacterPNG>();
    }

    public void destroyLive2dObject(int uniqueNum) {
        charObjectStruct cos = live2dObjectList.Find(x => x.uniqueNumber == uniqueNum);
        Object.DestroyObject(cos.charObject);
        Object.DestroyObject(cos.Camera);
        // Remove matches the struct by value, so it removes the record found above and frees its
        // number.
        live2dObjectList.Remove(cos);
    }

}
