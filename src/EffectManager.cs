/*
 * Spawns particle effects by name at world positions. Each prefab is loaded from the Resources
 * "Effect/" folder once and cached in a dictionary keyed by name, so repeat calls reuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : MonoBehaviour {

	private static EffectManager instance = null;
	
	private Dictionary<string, GameObject> effectList = new Dictionary<string, GameObject>();
	
	//singleton
	public static EffectManager Get
	{
		get
		{
			if(instance == null)
			{
				GameObject go = new GameObject("EffectManager");
				instance = go.AddComponent<EffectManager>();
			}
			
			return instance;
		}
	}
	
	public void PlayEffect(string effectName, Vector3 position)
	{
		GameObject effect = null;
		
		if(effectList.ContainsKey(effectName))
		{
			effect = effectList[effectName];
		}
		else
		{
			effect = Resources.Load("Effect/" + effectName, typeof(GameObject)) as GameObject;
			// A failed load caches null too, so later calls with that name skip loading and spawn
			// nothing.
			effectList.Add(effectName, effect);
		}
		
		if(effect != null)
		{
			GameObject go = GameObject.Instantiate(effect) as GameObject;
			go.transform.position = position;
			// The prefab's root object must carry a ParticleSystem for this call.
			go.GetComponent<ParticleSystem>().Play();
		}
	}
	
	void Start () {
	}
	
	void Update () {
	
	}
}
