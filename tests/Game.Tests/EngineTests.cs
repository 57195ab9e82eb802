using System;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the whole process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests : IDisposable
{
	public EngineTests() { PlayerLoop.Reset(); }

	public void Dispose() { PlayerLoop.Reset(); }

	[Fact]
	public void RotateWidgetTurnsOnceEveryFiftyMillisecondsWhileActive()
	{
		GameObject go = new GameObject("Spinner");
		go.AddComponent<RotateWidget>();                   // OnEnable starts UpdateRot: first turn now
		Assert.Equal(0.2f, go.transform.localEulerAngles.z, 3);

		PlayerLoop.Step(0.03f);                              // WaitForSeconds(0.05f) not over
		Assert.Equal(0.2f, go.transform.localEulerAngles.z, 3);
		PlayerLoop.Step(0.03f);
		Assert.Equal(0.4f, go.transform.localEulerAngles.z, 3);

		go.SetActive(false);                                 // deactivation stops the coroutine
		PlayerLoop.Step(0.1f);
		Assert.Equal(0.4f, go.transform.localEulerAngles.z, 3);
	}

	[Fact]
	public void DestroyedObjectEqualsNullAfterTheFrame()
	{
		GameObject go = new GameObject("Button");
		UIButton_InMap button = go.AddComponent<UIButton_InMap>();

		UnityEngine.Object.Destroy(go);
		Assert.True(go != null && button != null);           // still there until the end of the frame
		PlayerLoop.Step(0.016f);

		Assert.True(go == null);
		Assert.True(button == null);
		Assert.False(button);
	}

	[Fact]
	public void LoadLevelKeepsOnlyDontDestroyOnLoadObjects()
	{
		PlayerLoop.RegisterScene(0, "Title", typeof(UIButtonTabIndex));
		PlayerLoop.RegisterScene(1, "Lobby", typeof(UIButton_InMap));
		PlayerLoop.LoadFirstScene();
		GameObject kept = new GameObject("Kept");
		GameObject child = new GameObject("Child");
		child.transform.parent = kept.transform;
		UnityEngine.Object.DontDestroyOnLoad(kept);
		GameObject title = GameObject.Find("Title");

		Application.LoadLevel("Lobby");
		Assert.Equal(0, Application.loadedLevel);            // the level loads at the end of the frame
		PlayerLoop.Step(0.016f);

		Assert.True(kept != null && child != null);
		Assert.True(title == null);
		Assert.Equal("Lobby", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Lobby").GetComponent<UIButton_InMap>());
	}

	[Fact]
	public void FindByPathMakesBlankChildrenOnlyUnderPlaceholders()
	{
		GameObject prefab = (GameObject)Resources.Load("Prefabs/UI/NoSuchWindow");
		GameObject window = (GameObject)UnityEngine.Object.Instantiate(prefab);

		Transform process = window.transform.FindChild("Anchor/MainPanel/Process");
		Assert.Equal("NoSuchWindow(Clone)", process.root.name);
		Assert.Same(process, window.transform.Find("Anchor").Find("MainPanel/Process"));
		Assert.NotNull(process.GetComponent<UIButtonTabIndex>());

		GameObject made = new GameObject("Made");
		Assert.Null(made.transform.FindChild("Anchor"));
		Assert.Null(made.GetComponent<UIButtonTabIndex>());
	}

	[Fact]
	public void InstantiateCopiesSerializedFieldsOfAPrefabDataFile()
	{
		GameObject prefab = PrefabJson.Read(
			"{ \"components\": [ { \"type\": \"UIButton_InMap\", \"fields\": { \"MapIndex\": 7 } } ]," +
			"  \"children\": [ { \"name\": \"Tab\", \"position\": [1, 2, 0], \"components\": [ { \"type\": \"UIButtonTabIndex\", \"fields\": { \"TabIndex\": 3 } } ] } ] }",
			"MapButton");
		Assert.Null(GameObject.Find("MapButton"));             // a prefab is not in the scene

		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(10, 0, 0), Quaternion.identity);

		Assert.Equal(7, copy.GetComponent<UIButton_InMap>().MapIndex);
		Transform tab = copy.transform.FindChild("Tab");
		Assert.Equal(3, tab.GetComponent<UIButtonTabIndex>().TabIndex);
		Assert.Equal(new Vector3(11, 2, 0), tab.position);
		Assert.Same(copy, GameObject.Find("MapButton(Clone)"));
	}

	// Links between the objects of one prefab file, as Unity's serializer keeps them: a tab bar's buttons, an input's
	// label, a button's onClick target; an instance's links point into the instance.
	[Fact]
	public void PrefabLinksPointIntoTheInstance()
	{
		GameObject prefab = PrefabJson.Read(
			"{ \"components\": [ { \"type\": \"UIButton_Tab\", \"fields\": { \"Buttons\": [ { \"link\": \"Tab0\" }, { \"link\": \"Tab1\" } ], \"EventTarget\": { \"link\": \"\" } } } ]," +
			"  \"children\": [ { \"name\": \"Tab0\", \"components\": [ { \"type\": \"UIButton\", \"fields\": { \"onClick\": [ { \"mTarget\": { \"link\": \"Input\", \"component\": \"UIInput\" }, \"mMethodName\": \"Awake\" } ] } } ] }," +
			"    { \"name\": \"Tab1\", \"components\": [ { \"type\": \"UIButton\" } ] }," +
			"    { \"name\": \"Input\", \"components\": [ { \"type\": \"UIInput\", \"fields\": { \"label\": { \"link\": \"Input/Text\" } } } ], \"children\": [ { \"name\": \"Text\", \"components\": [ { \"type\": \"UILabel\" } ] } ] } ] }",
			"Tabs");

		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab);

		UIButton_Tab tabs = copy.GetComponent<UIButton_Tab>();
		Assert.Equal(2, tabs.Buttons.Length);
		Assert.Same(copy.transform.FindChild("Tab1").GetComponent<UIButton>(), tabs.Buttons[1]);
		Assert.Same(tabs, tabs.EventTarget);
		UIInput input = copy.transform.FindChild("Input").GetComponent<UIInput>();
		Assert.Same(copy.transform.FindChild("Input/Text").GetComponent<UILabel>(), input.label);
		Assert.Same(input, tabs.Buttons[0].onClick[0].target);
	}
}
