using System;
using System.IO;
using UnityEngine;

#if UNITY_PSM

using Sony.NP;
#endif

[System.Serializable]
public class SaveDataVita
{
	public const int WRITE_BUFFER_SIZE_BYTES = 1024;

	public SaveDataT data = new SaveDataT();

	public SaveDataVita() { }

	public void Reset()
	{
		data = new SaveDataT();
	}

	static public byte[] WriteToBuffer( SaveDataVita saveData )
	{
		MemoryStream ms = new MemoryStream( WRITE_BUFFER_SIZE_BYTES );
		BinaryWriter writer = new BinaryWriter( ms );
		saveData.data.write( writer );
		writer.Close();

		return ms.GetBuffer();
	}

	static public SaveDataVita ReadFromBuffer( byte[] buffer )
	{
		SaveDataVita saveData = new SaveDataVita();
		MemoryStream ms = new MemoryStream( buffer );
		BinaryReader reader = new BinaryReader( ms );
		saveData.data.read( reader );
		reader.Close();
		
		return saveData;
	}

#region SaveDataT

	/// <summary>
	/// SaveDataVita.SaveDataT
	/// </summary>
	[System.Serializable]
	public class SaveDataT
	{
		public bool resumedGame;
		public WorkshopUpgradeInfoT workshopUpgradeInfo;
		public GameProgressionT gameProgression;

		public bool tutorialBrokenRingIsDone;
		public bool tutorialWorkshopIsDone;

		public float volumeFX;
		public float volumeMusic;

		public float screenDisplacement;
		public bool resolutionComplete;
		public bool pcUseKeyboard;

		public SaveDataT()
		{
			workshopUpgradeInfo = new WorkshopUpgradeInfoT( this );
			gameProgression = new GameProgressionT( this );

			volumeFX = 1f;
			volumeMusic = 1f;
			screenDisplacement = 0;

			pcUseKeyboard = true;
		}

		public void write(BinaryWriter writer)
		{
			writer.Write( resumedGame );
			workshopUpgradeInfo.write( writer );
			gameProgression.write( writer );

			writer.Write( tutorialBrokenRingIsDone );
			writer.Write( tutorialWorkshopIsDone );

			writer.Write( volumeFX );
			writer.Write( volumeMusic );
			writer.Write( screenDisplacement );
			writer.Write( resolutionComplete );
			writer.Write( pcUseKeyboard );
		}

		public void read(BinaryReader reader)
		{
			resumedGame = reader.ReadBoolean();
			workshopUpgradeInfo.read( reader );
			gameProgression.read( reader );

			tutorialBrokenRingIsDone = reader.ReadBoolean();
			tutorialWorkshopIsDone = reader.ReadBoolean();

			volumeFX = reader.ReadSingle();
			volumeMusic = reader.ReadSingle();
			screenDisplacement = reader.ReadSingle();
			resolutionComplete = reader.ReadBoolean();
			pcUseKeyboard = reader.ReadBoolean();
		}
	}

#endregion

#region WorkshopUpgradeInfoT

	/// <summary>
	/// SaveData.WorkshopUpgradeInfoT
	/// </summary>
	[System.Serializable]
	public class WorkshopUpgradeInfoT
	{
		private SaveDataT mSaveDataT;

		public int level_bolt;
		public int level_mud;
		public int level_fire;
		public int level_ice;
		public int level_wind;
		public int level_thunder;
		public int level_castle;

		public int gemsCount_Available;

		public WorkshopUpgradeInfoT(SaveDataT pSaveDataT)
		{
			mSaveDataT = pSaveDataT;

			level_bolt = 0;
			level_mud = 0;
			level_fire = 0;
			level_ice = 0;
			level_wind = 0;
			level_thunder = 0;
			level_castle = 0;

			gemsCount_Available = 0;
		}

		public int gemsCount_total
		{
			get
			{
				int lGems = 0;

				for (int i = 0; i < GameConfig.StagesTotalCount-1; i++)
				{
					if (mSaveDataT.gameProgression.stage[i].starsCount == 3 )
						lGems++;
				}

				return lGems;
			}
		}

		public int gemsCount_castle
		{
			get
			{
				int lGems = 0;

				for (int i = 0; i < 20; i++)
				{
					if (mSaveDataT.gameProgression.stage[i].starsCount == 3 )
						lGems++;
				}

				return lGems;
			}
		}

		public int gemsCount_swamp
		{
			get
			{
				int lGems = 0;

				for (int i = 20; i < 40; i++)
				{
					if (mSaveDataT.gameProgression.stage[i].starsCount == 3 )
						lGems++;
				}

				return lGems;
			}
		}

		public int gemsCount_forest
		{
			get
			{
				int lGems = 0;

				for (int i = 40; i < 59; i++)
				{
					if (mSaveDataT.gameProgression.stage[i].starsCount == 3 )
						lGems++;
				}

				return lGems;
			}
		}

		public bool kingDefeated
		{
			get
			{
				int stageIndex = mSaveDataT.gameProgression.stage.Length-1;
				if (mSaveDataT.gameProgression.stage[stageIndex].starsCount > 0 )
					return true;

				return false;
			}
		}

		public void write(BinaryWriter writer)
		{
			writer.Write(level_bolt);
			writer.Write(level_mud);
			writer.Write(level_fire);
			writer.Write(level_ice);
			writer.Write(level_wind);
			writer.Write(level_thunder);
			writer.Write(level_castle);

			writer.Write(gemsCount_Available);
		}

		public void read(BinaryReader reader)
		{
			level_bolt = reader.ReadInt32();
			level_mud = reader.ReadInt32();
			level_fire = reader.ReadInt32();
			level_ice = reader.ReadInt32();
			level_wind = reader.ReadInt32();
			level_thunder = reader.ReadInt32();
			level_castle = reader.ReadInt32();

			gemsCount_Available = reader.ReadInt32();
		}
	}

#endregion

#region GameProgressionT

	/// <summary>
	/// SaveData.GameProgressionT
	/// </summary>
	[System.Serializable]
	public class GameProgressionT
	{
		/// <summary>
		/// StageT
		/// </summary>
		[System.Serializable]
		public class StageT
		{
			public int maxPoints;
			public int starsCount;
			public bool flawlessVictory;

			public StageT()
			{
				maxPoints = 0;
				starsCount = 0;
				flawlessVictory = false;
			}

			public void write(BinaryWriter writer)
			{
				writer.Write(maxPoints);
				writer.Write(starsCount);
				writer.Write(flawlessVictory);
			}

			public void read( BinaryReader reader )
			{
				maxPoints = reader.ReadInt32();
				starsCount = reader.ReadInt32();
				flawlessVictory = reader.ReadBoolean();
			}
		}
		
		public int currentStage;
		public StageT[] stage;

		public GameProgressionT(SaveDataT pSaveDataT)
		{
			stage = new StageT[GameConfig.StagesTotalCount];
			for (int i = 0; i < stage.Length; i++)
				stage[i] = new StageT();
		}

		public void write(BinaryWriter writer)
		{
			writer.Write(currentStage);
			for (int i = 0; i < stage.Length; i++)
				stage[i].write( writer );
		}

		public void read(BinaryReader reader)
		{
			currentStage = reader.ReadInt32();
			for (int i = 0; i < stage.Length; i++)
				stage[i].read( reader );
		}
	}
#endregion
}
