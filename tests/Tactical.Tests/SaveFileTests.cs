/*
 * Round-trips values through LocalDataHandler's static save API to a temporary file, in the order
 * StartSaveData, SaveDataItem for each named field, StopSaveData, then LoadData and GetFieldValue.
 * LoadData also sets DataIsCorrupted, which both tests check.
 */
using System.Collections.Generic;
using System.IO;
using tactical.persistentstorage;
using Xunit;

namespace Tactical.Tests
{
	// The save file: every field is written encrypted and read back; a damaged file marks the save corrupted.
	public class SaveFileTests
	{
		/// <summary>
		/// A new GUID for each test instance keeps parallel or repeated runs from sharing a file.
		/// </summary>
		readonly string file = Path.Combine(Path.GetTempPath(), "tactical-save-" + System.Guid.NewGuid() + ".dat");

		[Fact]
		public void SavedFieldsLoadBackEncrypted()
		{
			Assert.True(LocalDataHandler.StartSaveData(file));
			LocalDataHandler.SaveDataItem("cashCurrency", 12500);
			LocalDataHandler.SaveDataItem("levelStars", new List<int> { 3, 1, 0, 2 });
			LocalDataHandler.SaveDataItem("playerName", "Sniper One");
			Assert.True(LocalDataHandler.StopSaveData());

			// The field name must not appear in the raw file, so names are not stored as plain
			// text.
			Assert.DoesNotContain("cashCurrency", File.ReadAllText(file));
			Assert.True(LocalDataHandler.LoadData(file));
			Assert.False(LocalDataHandler.DataIsCorrupted);
			Assert.Equal(12500, LocalDataHandler.GetFieldValue<int>("cashCurrency"));
			Assert.Equal(new List<int> { 3, 1, 0, 2 }, LocalDataHandler.GetFieldValue<List<int>>("levelStars"));
			Assert.Equal("Sniper One", LocalDataHandler.GetFieldValue<string>("playerName"));
			File.Delete(file);
		}

		[Fact]
		public void EmptyFileIsCorrupted()
		{
			File.WriteAllBytes(file, new byte[0]);
			Assert.False(LocalDataHandler.LoadData(file));
			Assert.True(LocalDataHandler.DataIsCorrupted);
			File.Delete(file);
		}
	}
}
