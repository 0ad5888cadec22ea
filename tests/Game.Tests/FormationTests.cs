/*
 * Checks formation layout. A Formation.Data gives the shape, filling, alignment, repetition and
 * spawn bounds. FormationFactory.Generate turns that data into a Formation, and Init spawns its
 * enemies through the spawner. The tests then check the enemies' positions, names and counts.
 * xUnit builds a new instance per test, so every test gets fresh prefabs A and B and its own
 * spawner.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FormationTests : EngineTest {
	readonly GameObject a, b;
	readonly Spawner spawner;

	public FormationTests() {
		a = Engine.NewPrefab("A");
		b = Engine.NewPrefab("B");
		spawner = Scenes.BuildSpawner();
	}

	/// <summary>
	/// Generates the formation, initialises it and asserts that each enemy came out inactive under
	/// the spawner's in-use storage. Callers then only check layout.
	/// </summary>
	List<GameObject> Spawn(Formation.Data data) {
		List<GameObject> enemies = FormationFactory.Generate(data).GetComponent<Formation>().Init();
		Assert.All(enemies, e => Assert.True(!e.activeSelf && e.transform.parent == spawner.inUseStorage));
		return enemies;
	}

	[Fact]
	public void RectangleIsFilledByParityAlignedLeftAndSpawnedInactive() {
		List<GameObject> enemies = Spawn(new Formation.Data {
			shape = Shape.Rectangle, filling = Filling.Column, alignment = Alignment.Left, repetition = Repetition.One,
			prefabs = new List<GameObject> { a, b }, SpawnBounds = new Bounds(new Vector3(0, 0, 20), new Vector3(20, 1, 4))
		}.Clone(12));

		// Left alignment only has to put the leftmost column inside the left half of the 20-wide
		// bounds centred on x = 0.
		float left = enemies.Min(e => e.transform.position.x);
		Assert.InRange(left, -10f, 0f);
		// 3 lines (z 18.5 to 20.5) by 4 columns, one unit apart. The rectangle hands its line index
		// to the spot's column parity, so this filling alternates from line to line.
		List<string> cells = enemies.Select(e => {
			// x measured from the leftmost column must be a whole number. z measured from 18.5
			// gives the line index 0 to 2. Even lines get A and odd lines get B, so the two
			// prefabs alternate by line.
			float x = e.transform.position.x - left, z = e.transform.position.z - 18.5f;
			Assert.True(Mathf.Abs(x - Mathf.Round(x)) < 1e-4f);
			Assert.Equal(z % 2 == 0 ? "A(Clone)" : "B(Clone)", e.name);
			return Mathf.RoundToInt(x) + "," + z;
		}).OrderBy(s => s).ToList();
		// After sorting, the cells are the full 4 by 3 grid of Clone(12): four columns, three
		// lines each.
		Assert.Equal(new[] { "0,0", "0,1", "0,2", "1,0", "1,1", "1,2", "2,0", "2,1", "2,2", "3,0", "3,1", "3,2" }, cells);
	}

	[Fact]
	public void RepeatedCopiesLieSideBySideAroundTheBoundsCentre() {
		Bounds bounds = new Bounds(new Vector3(5, 0, 0), new Vector3(20, 1, 4));
		List<Vector3> spots = Spawn(new Formation.Data {
			shape = Shape.Triangle, filling = Filling.Uniform, alignment = Alignment.Center, repetition = Repetition.Two,
			prefabs = new List<GameObject> { a }, SpawnBounds = bounds
		}.Clone(6)).Select(e => e.transform.position).ToList();

		// Two copies of the 3-spot triangle (1 unit wide), the second shifted by one gap of at least
		// the width plus the 2-unit minimum distance.
		Assert.Equal(6, spots.Count);
		// spots[3] is the first spot of the second copy. The gap must be at least the width of 1
		// plus the minimum distance of 2, which gives 3. It must also leave both copies inside the
		// 20-wide bounds.
		float gap = spots[3].x - spots[0].x;
		Assert.InRange(gap, 3f, 19f);
		for (int i = 0; i < 3; i++) Assert.True(spots[i + 3] == spots[i] + new Vector3(gap, 0, 0));
		float min = spots.Min(p => p.x), max = spots.Max(p => p.x);
		// Centre alignment puts the midpoint of the outermost spots on the bounds centre, x = 5,
		// to four decimals.
		Assert.Equal(bounds.center.x, (min + max) / 2, 4);
		Assert.True(min >= bounds.min.x && max <= bounds.max.x);
	}

	[Fact]
	public void CatalogueListsEachShapesSizesAndEverySizeSpawnsThatMany() {
		Formation.Data data = new Formation.Data { filling = Filling.Uniform, prefabs = new List<GameObject> { a } };
		// Sets the shape on the shared data, lists its sizes up to max, and spawns every size to
		// check that the enemy count matches Count.
		int[] Sizes(Shape shape, int max) {
			data.shape = shape;
			List<Formation.Data> list = ProceduralFormation.InfoList(data, max);
			Assert.All(list, size => Assert.Equal(size.Count, Spawn(size).Count));
			return list.Select(d => d.Count).ToArray();
		}

		// Single yields one size even with a max of 0.
		Assert.Equal(new[] { 1 }, Sizes(Shape.Single, 0));
		Assert.Equal(new[] { 3, 6, 5, 10 }, Sizes(Shape.Arrow, 10));
		Assert.Equal(new[] { 1, 7, 19 }, Sizes(Shape.Circle, 50));
		Assert.Equal(new[] { 4, 6, 9, 8, 10 }, Sizes(Shape.Rectangle, 10));
		Assert.Equal(new[] { 1, 3, 6, 10 }, Sizes(Shape.Triangle, 50));
		Assert.Equal(new[] { 19, 38 }, Sizes(Shape.Wavy, 40));
		// Repetition.Two doubles each size. The rectangle sizes 4, 6, 9, 8, 10 become 8, 12, 18,
		// 16, 20 under a max of 20. Repetition.Three turns Single into 3.
		data.repetition = Repetition.Two;
		Assert.Equal(new[] { 8, 12, 18, 16, 20 }, Sizes(Shape.Rectangle, 20));
		Assert.Equal(new[] { 6, 12, 10, 20 }, Sizes(Shape.Arrow, 20));
		data.repetition = Repetition.Three;
		Assert.Equal(new[] { 3 }, Sizes(Shape.Single, 0));
	}

	[Fact]
	public void CustomSpotsAreAlignedToTheDefaultLeftEdgeAndMovedToSpawnDepth() {
		// Spot a sits at x = 4 and spot b at x = 6, z = 1, so they are 2 units apart.
		Formation.Data data = new Formation.Data {
			type = Formation.Type.Custom, alignment = Alignment.Left, SpawnBounds = new Bounds(new Vector3(0, 0, 20), new Vector3(20, 1, 4)),
			spots = new List<Formation.Spot> {
				new Formation.Spot { prefab = a, position = new Vector3(4, 0, 0) }, new Formation.Spot { prefab = b, position = new Vector3(6, 0, 1) }
			}
		};

		List<GameObject> enemies = Spawn(data);

		Assert.Equal(2, data.Count);
		// Cloning a custom formation with 5 keeps its count at the two defined spots.
		Assert.Equal(2, data.Clone(5).Count);
		Assert.Equal(new[] { "A(Clone)", "B(Clone)" }, enemies.Select(e => e.name));
		// Left alignment shifts the leftmost spot to the bounds' min x and keeps the spacing, so 4
		// becomes -10 and 6 becomes -8. Depth is moved to the bounds centre, so z 0 becomes 20 and
		// z 1 becomes 21.
		Assert.Equal(new[] { new Vector3(-10, 0, 20), new Vector3(-8, 0, 21) }, enemies.Select(e => e.transform.position));
	}
}
