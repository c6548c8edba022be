using UnityEngine;
using static CommonFunc;

/// <summary>
/// Keeps every camera at 16:9 by shrinking camera rects and adding black cameras over the margins.
/// </summary>
public class CameraScissor : MonoBehaviour {

	public GameObject m_objBackScissor;		// 검은 배경

    public static CameraScissor self = null;

	void Awake () {
        // Only the first instance survives; later copies destroy themselves.
        if (self){
			Destroy(this);
            Destroy(this.gameObject);
			return;
		}

		// 싱글톤 대입
		self = this;

		// 파괴되지 않는다
		DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnLevelWasLoaded(int level){
		// 한번만 호출되야하므로, 
		// 자기 자신을 판단한다.
		if(self == this)
			UpdateResolution();
	}

	void UpdateResolution(){
		// 해상도 업데이트 후 비율 다시 맞추기
		Camera[] arrCam = Camera.allCameras;

		// Comparing width/16 with height/9 tells which side exceeds 16:9.
		float fScaleWidth	= (Screen.width	 / 16.0f);
		float fScaleHeight	= (Screen.height / 9.0f);

		// 기기의 해상도에 따라 어느쪽이 길어질지 결정

		// 가로가 더 길때
		if(fScaleWidth > fScaleHeight){
			// 가위의 크기 정한다 (기준 해상도인 16:9 의 가로 비율을 구하기 위해 좌우 각각 잘라서 검게 만들 비율을 구한다)
			// 좌우 각각 가위질을 쳐야하므로 * 0.5 한다.
			float fMarginWidth = (fScaleWidth - fScaleHeight) * 0.5f;

			// Margin as a fraction of screen width, e.g. 2400x1080 gives 150 vs 120, margin 15 /
			// 150 = 0.1 on each side.
			fMarginWidth /= (float)fScaleWidth;
			
			// 각각의 캠을 16:9 로 잘라준다.
			foreach(Camera cam in arrCam){
				// Existing rects are rescaled into the middle band, so running this twice on the
				// same cameras would shrink them again.
				cam.rect = new Rect(
					((float)fMarginWidth * (float)Screen.width) / (float)Screen.width + cam.rect.x * (1.0f - fMarginWidth * 2),		// 캠의 X 값을 공식대로 변경한다 (가위질한 만큼 더해준다)
					cam.rect.y,					// Y 값은 가위질을 안하므로 그냥 둔다
					cam.rect.width * (1.0f - fMarginWidth * 2),
					cam.rect.height);				// 높이는 가위질을 안쳤음으로 그냥 둔다
			}

			// 가려줄 카메라 2개를 만든다
			GameObject objBackScissor = (GameObject)Instantiate(m_objBackScissor);
			objBackScissor.camera.rect = new Rect(
				0.0f,
				0.0f,
				((float)fMarginWidth * (float)Screen.width) / (float)Screen.width,
				(float)1.0f);
			GameObject objBackScissor2 = (GameObject)Instantiate(m_objBackScissor);
			objBackScissor2.camera.rect = new Rect(
				((float)Screen.width - ((float)fMarginWidth * (float)Screen.width)) / (float)Screen.width,
				0.0f,
				((float)fMarginWidth * (float)Screen.width) / (float)Screen.width,
				(float)1.0f);
		}
		else if(fScaleWidth < fScaleHeight){
			// 세로가 더 길때
			float fMarginHeight = (fScaleHeight - fScaleWidth) * 0.5f;
			// Same as the wide case with height, e.g. 1920x1440 gives 120 vs 160, margin 20 / 160
			// = 0.125 top and bottom.
			fMarginHeight /= (float)fScaleHeight;

			// 각각의 캠을 16:9 로 잘라준다.
			foreach(Camera cam in arrCam){
				cam.rect = new Rect(
					cam.rect.x,		// 캠의 x값은 그대로 놔둔다
					((float)fMarginHeight * (float)Screen.height) / (float)Screen.height + cam.rect.y * (1.0f - fMarginHeight * 2),
					cam.rect.width,
					cam.rect.height * (1.0f - fMarginHeight * 2));
			}
			
			// 가려줄 카메라 2개를 만든다
			GameObject objBackScissor = (GameObject)Instantiate(m_objBackScissor);
			objBackScissor.camera.rect = new Rect(
				0.0f,
				0.0f,
				(float)1.0f,
				((float)fMarginHeight * (float)Screen.height) / (float)Screen.height);
			GameObject objBackScissor2 = (GameObject)Instantiate(m_objBackScissor);
			objBackScissor2.camera.rect = new Rect(
				0.0f,
				((float)Screen.height - ((float)fMarginHeight * (float)Screen.height)) / (float)Screen.height,
				(float)1.0f,
				((float)fMarginHeight * (float)Screen.height) / (float)Screen.height);
		}
		// 16:9 해상도 일때는 아무것도 안함
		else{
		}
	}
}
