/*
 * Tracks pending loads as a set of registered objects plus a nesting count of loading blocks, and
 * raises LoadingComplete when both are empty. Callers register objects, report each one loaded,
 * and may wrap work in BeginLoadingBlock/EndLoadingBlock to hold completion back until the block
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingManager
{
	public delegate void LoadingEvent();

	public delegate void ObjectLoadedEvent(object target);

	public List<object> _objSet = new List<object>();

	private int _loadingBlock;

	public event LoadingEvent LoadingComplete;

	public event ObjectLoadedEvent ObjectLoadingComplete;

	private LoadingManager()
	{
	}

	private static LoadingManager _instance = new LoadingManager();

	public bool EverythingLoaded
	{
		get
		{
			return _objSet.Count == 0 && _loadingBlock == 0;
		}
	}

	public static LoadingManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public void BeginLoadingBlock()
	{
		_loadingBlock++;
	}

	public void EndLoadingBlock()
	{
		_loadingBlock--;
		// An unbalanced End call is clamped to zero and logged, and can still raise
		// LoadingComplete.
		if (_loadingBlock < 0)
		{
			_loadingBlock = 0;
			Debug.LogError("Invalid Loading block depth");
		}
		if (_loadingBlock == 0 && _objSet.Count == 0 && this.LoadingComplete != null)
		{
			this.LoadingComplete();
		}
	}

	public int NumberObjectLoading
	{
		get
		{
			return _objSet.Count;
		}
	}

	public void RegisterObjectToLoad(object obj)
	{
		// Registering the same object twice keeps one entry, so a single report clears it.
		if (!_objSet.Contains(obj))
		{
			_objSet.Add(obj);
		}
	}

	public void ClearLoadingList()
	{
		_objSet.Clear();
	}

	public bool IsLoaded(object obj)
	{
		return !_objSet.Contains(obj);
	}

	public void ReportObjectLoaded(object obj)
	{
		// ObjectLoadingComplete fires even when obj was never registered.
		_objSet.Remove(obj);
		if (this.ObjectLoadingComplete != null)
		{
			this.ObjectLoadingComplete(obj);
		}
		if (_objSet.Count == 0 && _loadingBlock == 0 && this.LoadingComplete != null)
		{
			this.LoadingComplete();
		}
	}

	public void Unsubscribe(LoadingEvent callback)
	{
		this.LoadingComplete -= callback;
	}

	public void WaitEverythingLoaded(LoadingEvent callbackEverythingLoaded)
	{
		if (this.EverythingLoaded)
		{
			callbackEverythingLoaded();
		}
		else
		{
			// The handler stays subscribed after it runs, so it fires on every later completion
			// until passed to Unsubscribe.
			this.LoadingComplete += callbackEverythingLoaded;
		}
	}
}
