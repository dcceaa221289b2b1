using UnityEngine;
using UnityEngine.UI;
using Common.DataAccess;

public class CreateMother : MonoBehaviour
{
	
	// Use this for initialization
	void Awake ()
	{
		// Loads the "MotherObj_ETC" prefab from its asset bundle as a child at local origin.
		LoadAssetBundle LAB = new LoadAssetBundle ();
		StartCoroutine(LAB.LoadPrefab ("MotherObj_ETC","MotherObj_ETC",gameObject.transform,Vector3.zero));
		
	}

	// Use this for initialization
	void Start ()
	{


		
	}
	
	// Update is called once per frame
	void Update ()
	{	
		
	}
}
