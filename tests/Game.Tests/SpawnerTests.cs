/*
 * Exercises the pooling Spawner. Each ObjectCache prefills inactive copies under cacheStorage,
 * Spawn moves a copy to inUseStorage and places it, Destroy returns it to the cache, and Clean
 * empties the in-use side. A prefab with no cache is still spawned, but it is not pooled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnerTests : EngineTest {

	[Fact]
	public void PoolPrefillsHandsOutTakesBackAndCleans() {
		GameObject a = Engine.NewPrefab("A"), b = Engine.NewPrefab("B"), c = Engine.NewPrefab("C");
		Spawner spawner = Scenes.BuildSpawner(
			new Spawner.ObjectCache { prefab = a, cacheSize = 2, activateOnSpawn = true },
			new Spawner.ObjectCache { prefab = b, cacheSize = 1, activateOnSpawn = false });

		// Copies are named by the clone name plus their index within that cache, in the order the
		// caches were given.
		Assert.Equal(new[] { "A(Clone)0", "A(Clone)1", "B(Clone)0" }, spawner.cacheStorage.Cast<Transform>().Select(t => t.name));
		Assert.All(spawner.cacheStorage.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
		Assert.Null(Spawner.All(c));

		GameObject a0 = Spawner.Spawn(a, new Vector3(1, 2, 3), Quaternion.identity);
		GameObject b0 = Spawner.Spawn(b, Vector3.zero, Quaternion.identity);
		// c has no cache, yet Spawn still returns an active copy at the given position.
		GameObject c0 = Spawner.Spawn(c, new Vector3(4, 0, 0), Quaternion.identity);

		Assert.Equal(new[] { a0, b0 }, new[] { Spawner.All(a)[0], Spawner.All(b)[0] });
		Assert.Equal(new[] { true, false, true }, new[] { a0, b0, c0 }.Select(o => o.activeSelf));
		Assert.Equal(new Vector3(1, 2, 3), a0.transform.position);
		Assert.Equal(new Vector3(4, 0, 0), c0.transform.position);
		// All() lists every in-use copy, uncached ones included, in spawn order.
		Assert.Equal(new[] { a0, b0, c0 }, Spawner.All());

		Spawner.Destroy(a0);
		Assert.True(a0.transform.parent == spawner.cacheStorage && !a0.activeSelf);
		Assert.Equal(new[] { b0, c0 }, Spawner.All());
		Spawner.Clean();
		Engine.Step(0.1f);
		Assert.Empty(Spawner.All());
		// a1 never left the cache and a0 and b0 came back to it, while the uncached c0 is
		// destroyed, which leaves three.
		Assert.Equal(3, spawner.cacheStorage.childCount);
		Assert.True(Gone(c0));
	}

	[Fact]
	public void ACopySpawnedInactiveIsNotHandedOutAgainWhileAnotherIsFree() {
		GameObject a = Engine.NewPrefab("A");
		Scenes.BuildSpawner(new Spawner.ObjectCache { prefab = a, cacheSize = 2, activateOnSpawn = false });
		GameObject first = Spawner.Spawn(a, Vector3.zero, Quaternion.identity), second = Spawner.Spawn(a, Vector3.zero, Quaternion.identity);
		Spawner.Destroy(second);

		// first stays in use even though it is inactive, so the freed second is the copy handed
		// out.
		Assert.Same(second, Spawner.Spawn(a, Vector3.one, Quaternion.identity));
	}

	[Fact]
	public void FullCacheRecyclesAnInUseCopyWithAWarning() {
		GameObject a = Engine.NewPrefab("A");
		Spawner spawner = Scenes.BuildSpawner(new Spawner.ObjectCache { prefab = a, cacheSize = 2, activateOnSpawn = true });
		GameObject[] first = { Spawner.Spawn(a, Vector3.zero, Quaternion.identity), Spawner.Spawn(a, Vector3.zero, Quaternion.identity) };
		Assert.Equal("", Log.ToString());

		GameObject third = Spawner.Spawn(a, Vector3.one, Quaternion.identity);

		Assert.Contains("Warning: Spawn of A exceeds cache size of 2! Reusing already active object.", Log.ToString());
		Assert.Contains(third, first);
		Assert.True(third.activeSelf && third.transform.parent == spawner.inUseStorage && third.transform.position == Vector3.one);
		Assert.Equal(2, spawner.inUseStorage.childCount);
		// No third copy is made: the recycled copy stays in inUseStorage and the cache stays
		// empty.
		Assert.Equal(0, spawner.cacheStorage.childCount);
	}
}
