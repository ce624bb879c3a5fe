using UnityEngine;

public class LevelSelectController : MonoBehaviour
{
	private GameObject[] levelArray;
	
	public AudioClip moveSound;
	public AudioClip selectSound;

	public TextMesh levelTitle;
	public string[] levelDisplayTitlesArray;
	
	public GameObject comingSoonQuad;
	public ButtonIn3D goQuad;
	
	private int index = 0;
	
	private Vector3 cameraStartingPosition;
	
	private bool isVerticalClear;
	
	void Start()
	{
		#if UNITY_WEBPLAYER
		levelArray = SceneLoader.permanentObjectList.ToArray();
		#else
		levelArray = SceneLoader.permanentObjectList.ToArray();
		#endif
		
		Camera.main.transparencySortMode = TransparencySortMode.Perspective;
		
		cameraStartingPosition = Camera.main.transform.position;
		
		SetLevelVisibility();
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Jump") || Input.GetButtonDown("Jump2"))
		{
			AudioSource.PlayClipAtPoint(selectSound, Vector3.zero);
			
			SceneTransitionManager.StartFadeToNextScreen("TitleScene");
		}
		
		if (goQuad.IsTapped() || Input.GetButtonDown("Attack") || Input.GetButtonDown("Attack2"))
		{
			if (index == 0)
			{
				AudioSource.PlayClipAtPoint(selectSound, Vector3.zero);
				
				SceneTransitionManager.StartFadeToNextScreen("GameScene");
			}
		}
		
		float vertical = Input.GetAxis("Vertical");
		
		if (Input.GetAxis("Vertical2") != 0)
		{
			vertical = Input.GetAxis("Vertical2");
		}
		
		if (Input.GetAxis("VerticalArrows") != 0)
		{
			vertical = Input.GetAxis("VerticalArrows");
		}
		
		if (vertical > 0.5f)
		{
			if (isVerticalClear)
			{
				IncrementLevel();
			}
			
			isVerticalClear = false;
		}
		else if (vertical < -0.5f)
		{
			if (isVerticalClear)
			{
				DecrementLevel();
			}
			
			isVerticalClear = false;
		}
		else
		{
			isVerticalClear = true;
		}
	}
	
	private void IncrementLevel()
	{
		index++;
		
		if (index >= levelArray.Length)
		{
			index = 0;	
		}
		
		SetLevelVisibility();	
	}
	
	private void DecrementLevel()
	{
		index--;
		
		if (index < 0)
		{
			index = levelArray.Length - 1;	
		}
		
		SetLevelVisibility();
	}
	
	private void SetLevelVisibility()
	{
		AudioSource.PlayClipAtPoint(moveSound, Vector3.zero);
		
		foreach(GameObject levelGameObject in levelArray)
		{
			levelGameObject.SetActive(false);
		}
		
		levelArray[index].SetActive(true);
		
		levelTitle.text = levelDisplayTitlesArray[index];
			
		if (index == 0)
		{
			comingSoonQuad.SetActive(false);
			goQuad.gameObject.SetActive(true);
		}
		else
		{
			comingSoonQuad.SetActive(true);
			goQuad.gameObject.SetActive(false);
		}
		
		Camera.main.transform.position = cameraStartingPosition;
	}
}
