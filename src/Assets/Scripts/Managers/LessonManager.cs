/*
 * Keeps a single lazily created manager that shows one lesson at a time. On first access Init
 * reads the "Lessons" save record and records each lesson type whose "seen_" field is set.
 * ShowLesson loads the shared lesson prefab and the type's module prefab from Resources when they
 * are not cached yet. It terminates any running lesson, then clones the prefab, marks the type
 * seen, requests a save and initializes the new lesson. EndLesson terminates the current lesson
 * and then runs the callback kept by the latest ShowLesson.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LessonManager
{
    private static LessonManager mInstance;

	/// <summary>
	/// Shared prefab loaded from "Lessons/Lesson" and cloned for every lesson shown.
	/// </summary>
	private GameObject mLessonPrefab;

	private Lesson mCurrentLesson;

	private bool mInitialized = false;

	/// <summary>
	/// Module prefabs by type, filled by LoadModule and cloned by GetModule.
	/// </summary>
	private Dictionary<LessonType, GameObject> mLessonModules;

	/// <summary>
	/// Set by ShowLesson and invoked only by EndLesson.
	/// </summary>
	private Action mOnComplete;

	private HashSet<LessonType> mSeenLesson = new HashSet<LessonType>();


	public static LessonManager Instance 
	{
		get
		{
			// mInitialized is set only at the end of Init, so an Init that throws runs again on
			// the next access.
			if(mInstance == null) mInstance = new LessonManager();

			if(!mInstance.mInitialized)
			{
				mInstance.Init();
			}

			return mInstance;
		}
	}

	public void Init()
	{
		mLessonModules = new Dictionary<LessonType, GameObject>();

		LessonType[] types = Utils.GetEnumArray<LessonType>();

		mSeenLesson = new HashSet<LessonType>();

		// pre-load seen lessons

		var saveRecord = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Lessons");

		for(int i = 0; i < types.Length; i++)
		{
			// For a type X the field read is "seen_X", the same token SetAndStartCurrentLesson
			// writes.
			string token = "seen_" + types[i].ToString();

			if(saveRecord.GetSaveLoadField(token).Boolean)
				mSeenLesson.Add(types[i]);
		}

		mInitialized = true;
	}

	private string ModuleName(LessonType type)
	{
		return type.ToString() + "_module";
	}

	public void ShowLesson(LessonType type, Action onComplete = null)
	{
		// Each load runs only when its result is not cached yet. On failure the caller's callback
		// runs at once and mOnComplete keeps its old value.
		if((mLessonPrefab == null && !LoadLesson()) //try and load the lesson object
			|| (!mLessonModules.ContainsKey(type) && !LoadModule(type))) //try and load the module into dict
		{
			Logger.Log("Error! Could not load lesson objects properly!", Logger.Level.Error);

			if(onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// An earlier callback is replaced here and will not run.
		mOnComplete = onComplete;

		// figure out which lesson we're showing
		if(mCurrentLesson != null)
		{
			// The new lesson starts only after the old one reports it has terminated.
			mCurrentLesson.Terminate(()=>
				{
					SetAndStartCurrentLesson(type);
				});
		}
		else
		{
			SetAndStartCurrentLesson(type);
		}
	}

	/// <summary>
	/// Requires a current lesson started by ShowLesson.
	/// </summary>
	public void EndLesson()
	{
		// figure out which lesson we're showing
		mCurrentLesson.Terminate(()=>
		{
			// clear out the lesson
			mCurrentLesson = null;

			// return the callback 
			if(mOnComplete != null)
			{
				mOnComplete();
			}
		});
	}

	private void SetAndStartCurrentLesson(LessonType type)
	{
		// call the relevant lesson lua script
		var lessonGO = GameObject.Instantiate(mLessonPrefab);
		lessonGO.name = type.ToString() + "Lesson";
        Game.Instance.AddRemoveableObject(lessonGO);

		var saveRecord = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Lessons");

		string token = "seen_" + type.ToString();

		// The type counts as seen, in the save and in memory, as soon as it starts, whether or not
		// it is finished.
		saveRecord.GetSaveLoadField(token).Boolean = true;

		mSeenLesson.Add(type);

		SaveLoadManager.Instance.RequestSave();

		// store the GO as the current lesson 
		mCurrentLesson = lessonGO.GetComponent<Lesson>();
		// The prefab root must carry a Lesson component.
		mCurrentLesson.Initialize(type);
	}


	public bool HasSeenLesson(LessonType type)
	{
		return mSeenLesson.Contains(type);
	}

	public bool LoadLesson()
	{
		// A failed load stores null, so the next ShowLesson tries again.
		mLessonPrefab = Resources.Load<GameObject>("Lessons/Lesson");

		if(mLessonPrefab == null)
		{
			Logger.Log("Could not load the lesson prefab!", Logger.Level.Error);
			return false;
		}

		return true;
	}

	public LessonModule GetModule(LessonType type)
	{
		if(mLessonModules.ContainsKey(type))
		{
			// Each call makes a new instance. A type not yet loaded by LoadModule gives null.
			var go = GameObject.Instantiate(mLessonModules[type]);

			return go.GetComponent<LessonModule>();
		}

		Logger.Log("Lesson Module was not found!!", Logger.Level.Error);
		return null;
	}

	public bool LoadModule(LessonType type)
	{
		// A type X loads from "Lessons/X_module".
		var go = Resources.Load<GameObject>("Lessons/" + ModuleName(type));

		if(go == null)
		{
			return false;
		}

		// Loading the same type twice keeps the first entry.
		if(!mLessonModules.ContainsKey(type))
		{
			mLessonModules.Add(type, go);
		}

		return true;
	}
}
