/*
 * Makes its object sparkle at random moments. It starts hidden at scale zero. Every 0.45 to 6
 * seconds it pops to a random scale between 0.5 and 1 in 0.15 s, then shrinks back to zero over
 * 0.3 s.
 */
using DG.Tweening;
using UnityEngine;

public class BlingScript : MonoBehaviour
{
    Sequence _blingSequence;
    /// <summary>
    /// float.MaxValue keeps Update idle until Start schedules the first sparkle.
    /// </summary>
    float _nextBling = float.MaxValue;

    // Use this for initialization
    void Start()
    {
        transform.localScale = Vector3.zero;
        ScheduleNextBling();
    }

    void ScheduleNextBling()
    {
        _nextBling = Time.time + Random.Range(0.45f, 6);
    }

    void OnActivate()
    {
        ScheduleNextBling();
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > _nextBling && gameObject.activeInHierarchy)
        {
            if (_blingSequence != null)
            {
                // A sparkle still playing is stopped without completing before the next one
                // starts.
                _blingSequence.Kill(false);
                _blingSequence = null;
            }

            _blingSequence = DOTween.Sequence();

            float randomScale = Random.Range(0.5f, 1f);
            _blingSequence.Append(transform.DOScale(randomScale, 0.15f));
            _blingSequence.Append(transform.DOScale(0, 0.3f));
            _blingSequence.Play<Sequence>();

            ScheduleNextBling();
        }
    }

}
