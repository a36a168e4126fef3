/*
 * Checks the first start and the object pool. The bundled level and item data load, and the game
 * manager key is saved. The pool fills to the count asked for, grows by numToAllocate once it runs
 * empty, and takes links back inactive under its folder.
 */
using UnityEngine;
using Xunit;

public class BuildTests : GameTest
{
	[Fact]
	public void FirstStartLoadsTheBundledDefaultData()
	{
		Assert.Equal("1_40_Final_Delusion", Game.LoadLevelInfo(0, 41).ID);
		Assert.Equal("10000", Game.GetGameItems(2).Price);
		Assert.True(PlayerPrefs.HasKey("gameManager"));
	}

	[Fact]
	public void ObjectPoolAllocatesGetsAndTakesBack()
	{
		GameObject folder = new GameObject("Pool");
		folder.SetActive(false);
		ChainPool pool = folder.AddComponent<ChainPool>();
		pool.parentFolder = folder.transform;
		folder.SetActive(true);
		Transform prefab = new GameObject("Link").transform;
		pool.Allocate(prefab, 2);
		Assert.Equal(2, folder.transform.childCount);
		// Two links were allocated, so the third Get finds the pool empty and the folder gains
		// numToAllocate more children: 2 + numToAllocate.
		Transform a = pool.Get(prefab), b = pool.Get(prefab), c = pool.Get(prefab);
		Assert.True(a.gameObject.activeSelf);
		Assert.NotSame(a, b);
		Assert.Equal(2 + pool.numToAllocate, folder.transform.childCount);
		pool.Add(a);
		Assert.False(a.gameObject.activeSelf);
		Assert.Same(a.parent, folder.transform);
	}
}
