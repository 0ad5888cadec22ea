/*
 * Round-trips save data through WriteToBuffer and ReadFromBuffer and checks what the workshop info
 * derives from stage stars. Values set on a fresh instance must read back and write back to
 * identical bytes, and Reset must give the same bytes as a new instance.
 */
using Xunit;

public class SaveDataTests {

	[Fact]
	public void DataWrittenToABufferReadsBackTheSameAndResetClearsIt() {
		SaveDataVita save = new SaveDataVita();
		SaveDataVita.SaveDataT d = save.data;
		d.resumedGame = d.tutorialWorkshopIsDone = true;
		d.pcUseKeyboard = false;
		d.volumeFX = 0.25f;
		d.volumeMusic = 0.5f;
		d.screenDisplacement = -3f;
		d.workshopUpgradeInfo.level_bolt = 3;
		d.workshopUpgradeInfo.level_castle = 5;
		d.workshopUpgradeInfo.gemsCount_Available = 7;
		d.gameProgression.currentStage = 42;
		d.gameProgression.stage[0] = new SaveDataVita.GameProgressionT.StageT { maxPoints = 1200, starsCount = 3, flawlessVictory = true };
		d.gameProgression.stage[59].starsCount = 1;

		byte[] buffer = SaveDataVita.WriteToBuffer(save);
		SaveDataVita read = SaveDataVita.ReadFromBuffer(buffer);

		SaveDataVita.SaveDataT r = read.data;
		// tutorialBrokenRingIsDone was never set, so it must still read back as false.
		Assert.True(r.resumedGame && r.tutorialWorkshopIsDone && !r.tutorialBrokenRingIsDone && !r.pcUseKeyboard);
		Assert.Equal(new[] { 0.25f, 0.5f, -3f }, new[] { r.volumeFX, r.volumeMusic, r.screenDisplacement });
		Assert.Equal(new[] { 3, 5, 7, 42, 1200 }, new[] { r.workshopUpgradeInfo.level_bolt, r.workshopUpgradeInfo.level_castle,
			r.workshopUpgradeInfo.gemsCount_Available, r.gameProgression.currentStage, r.gameProgression.stage[0].maxPoints });
		Assert.True(r.gameProgression.stage[0].flawlessVictory && r.workshopUpgradeInfo.kingDefeated);
		// Only stage 0 has three stars, which gives one gem; stage 59's single star counts only
		// towards kingDefeated.
		Assert.Equal(1, r.workshopUpgradeInfo.gemsCount_total);
		Assert.Equal(buffer, SaveDataVita.WriteToBuffer(read));

		read.Reset();
		// The comparison is byte for byte, so any field that Reset leaves changed makes the
		// buffers differ.
		Assert.Equal(SaveDataVita.WriteToBuffer(new SaveDataVita()), SaveDataVita.WriteToBuffer(read));
		Assert.True(read.data.volumeFX == 1f && read.data.pcUseKeyboard && read.data.workshopUpgradeInfo.gemsCount_total == 0);
	}

	[Fact]
	public void GemsCountThreeStarStagesPerRealmAndTheKingNeedsAnyStar() {
		SaveDataVita.SaveDataT d = new SaveDataVita().data;
		SaveDataVita.GameProgressionT.StageT[] stage = d.gameProgression.stage;
		Assert.Equal(GameConfig.StagesTotalCount, stage.Length);
		// These are both ends of each block of twenty: 0 and 19 count for the castle, 20 and 39
		// for the swamp, and 40 and 58 for the forest, so each realm gives 2 gems; stage 5, with
		// two stars, gives none.
		foreach (int i in new[] { 0, 19, 20, 39, 40, 58, 59 }) stage[i].starsCount = 3;
		stage[5].starsCount = 2;

		SaveDataVita.WorkshopUpgradeInfoT w = d.workshopUpgradeInfo;
		Assert.Equal(new[] { 2, 2, 2 }, new[] { w.gemsCount_castle, w.gemsCount_swamp, w.gemsCount_forest });
		// The king's stage (59) gives no gem.
		Assert.Equal(6, w.gemsCount_total);
		Assert.True(w.kingDefeated);
		stage[59].starsCount = 0;
		Assert.False(w.kingDefeated);
	}
}
