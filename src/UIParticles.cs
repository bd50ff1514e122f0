/*
 * Emits UI sprite particles inside this RectTransform, one every DelayBetweenParticles seconds
 * while IsEmitting is set. Update takes a particle from the pool or instantiates a new one, and
 * ResetParticle gives it a random spot and runs its colour, scale and rise tweens. When the rise
 * tween completes, the particle goes back to the pool, inactive.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class UIParticles : MonoBehaviour 
{
	public GameObject[]         ParticleObjects;
	public Ease                 RiseEaseType = Ease.InQuad;
	
	public float                ParticleLife = 1f;
	public float                ParticleMidLife = 0.1f;
	public float                DelayBetweenParticles = 0.125f;
	public float                ParticleRise = 30f;
	
	public bool                 IsEmitting = false;
	
	public Color                Color1 = new Color(1f, 1f, 1f, 0f);
	public Color                Color2 = Color.white;
	public Color                Color3 = new Color(1f, 1f, 1f, 0f);
	
	private List<GameObject>    _particles = new List<GameObject>();
	/// <summary>
	/// Starts at the maximum so the first frame with IsEmitting set spawns at once.
	/// </summary>
	private float               _lastSpawn = float.MaxValue;
	/// <summary>
	/// Advanced before each instantiate, so prefabs are used round-robin starting at index 1: with
	/// three prefabs the order is 1, 2, 0. An empty array throws here when the pool is empty.
	/// </summary>
	private int                 instantiateIdx;
	
	void Start()
	{}
	
	void Update()
	{
		if(_lastSpawn > DelayBetweenParticles && IsEmitting)
		{
			_lastSpawn = 0;
			GameObject go;
			if(_particles.Count == 0)
			{
				instantiateIdx = (instantiateIdx + 1) % ParticleObjects.Length;
				go = Instantiate(ParticleObjects[instantiateIdx]);
				go.transform.SetParent(transform);
			}
			else
			{
				go = _particles[0];
				_particles.RemoveAt(0);
			}
			go.SetActive(true);
			ResetParticle(go);
		}
		else
			_lastSpawn += Time.deltaTime;
	}
	
	void ResetParticle(GameObject go)
	{
		if(go != null)
		{
			RectTransform goTransform = transform as RectTransform;
			// The spawn area is half the span between the offsets on each side of the centre; for
			// offsets spanning 200 on x, x falls between -100 and 100.
			float rangeX = Mathf.Abs(goTransform.offsetMin.x - goTransform.offsetMax.x) * 0.5f;
			float rangeY = Mathf.Abs(goTransform.offsetMin.y - goTransform.offsetMax.y) * 0.5f;
			Vector2 pos = new Vector2(Random.Range(-rangeX, rangeX), Random.Range(-rangeY, rangeY));
			go.transform.localPosition = pos;
			go.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			go.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 3.14f) * Mathf.Rad2Deg);
			
			float biggestScale = Random.Range(0.8f, 1.5f);
			// Example: life 1 and mid-life 0.1 give 0.1 s of colour-in and growth, then 0.9 s of
			// fading and shrinking to zero, while the rise spans the whole life.
			float midLifeDelay = ParticleLife * ParticleMidLife;
			
			Image image = go.GetComponent<Image>();
			
			image.color = Color1;
			
			image.DOColor(Color2, midLifeDelay);
			image.DOColor(Color3, ParticleLife - midLifeDelay).SetDelay(midLifeDelay).SetEase(Ease.Linear);
			
			go.transform.DOScale(new Vector3(biggestScale, biggestScale, 1f), midLifeDelay);
			go.transform.DOScale(new Vector3(0f, 0f, 1f), ParticleLife - midLifeDelay).SetDelay(midLifeDelay).SetEase(Ease.Linear);
			
			// The rise is relative to the random start, and its completion recycles the particle.
			go.transform.DOLocalMove(new Vector3(0, ParticleRise, 0), ParticleLife).SetRelative().SetEase(RiseEaseType).OnComplete(() => OnParticleLifeComplete(go));
		}
	}
	
	void OnParticleLifeComplete(GameObject obj)
	{
		_particles.Add(obj);
		obj.SetActive(false);
	}
}
