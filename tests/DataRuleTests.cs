/*
 * Checks rules of the game's data layer through its static helpers, with no clicks. A missing JSON
 * resource must load as null. A save must keep only sixteen game data logs. A backup must
 * round-trip through the extract folder, and the unpack must refuse entry names that climb out of
 * it and refuse a backup with no entries. Each save test first calls Play.Start, so it works on a
 * fresh temporary data folder and cannot see files left by other tests.
 */
using System.IO;
using System.Linq;
using Game;
using TalroTix;
using Xunit;

public class DataRuleTests
{
    [Fact]
    public void AMissingResourceLoadsAsNull()
    {
        Assert.Null(UtilJSON.LoadResource<AppLangSet>("Json/Common/no_such_file"));
        Assert.NotNull(UtilJSON.LoadResource<AppLangSet>("Json/Common/lang"));
    }

    [Fact]
    public void SavingKeepsTheSixteenNewestGameDataLogs()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        string save = UtilGameData.GetDir();
        // Twenty fake logs, dated 20000000 to 20000019. The D4 padding makes name order match date
        // order.
        for (int i = 0; i < 20; i++) File.WriteAllText(Path.Combine(save, $"game_data_log_2000{i:D4}_000000.dat"), "{}");
        Holder.UserData.Save();
        string[] logs = Directory.GetFiles(save, "game_data_log_*.dat").Select(Path.GetFileName).OrderBy(n => n).ToArray();
        Assert.Equal(16, logs.Length);
        // The save adds its own log, giving 21, and keeping 16 removes the five oldest names, 0000
        // to 0004. So 0004 must be gone and 0005 kept.
        Assert.DoesNotContain("game_data_log_20000004_000000.dat", logs);
        Assert.Contains("game_data_log_20000005_000000.dat", logs);
        // The log written by the save itself, whose name does not start with the fake date, is
        // among those kept.
        Assert.Contains(logs, n => !n.StartsWith("game_data_log_2000"));
    }

    [Fact]
    public void ABackupUnpacksInsideItsFolderOnlyAndAnEmptyOneFails()
    {
        string dir = Play.Start(SceneTitle.SceneTitle.Path);
        Holder.UserData.Save();
        string backup = Path.Combine(dir, "backup.json");
        Assert.True(AppDataBackup.PackAndSaveGameData(backup));
        Assert.True(AppDataBackup.UnpackAndExpandGameData(backup));
        Assert.Contains("game_data.dat", Directory.GetFiles(AppDataBackup.InitPathExtract()).Select(Path.GetFileName));

        string escape = Path.Combine(dir, "escape.json");
        // From the extract folder, ../../ would land in the data folder itself, which is where the
        // next check looks for outside.dat.
        File.WriteAllText(escape, "{\"Data\":[{\"Name\":\"../../outside.dat\",\"Text\":\"x\"}]}");
        Assert.False(AppDataBackup.UnpackAndExtract(escape, AppDataBackup.InitPathExtract()));
        Assert.False(File.Exists(Path.Combine(dir, "outside.dat")));

        string empty = Path.Combine(dir, "empty.json");
        File.WriteAllText(empty, "{\"Data\":[]}");
        // The extract folder is emptied first, so the empty backup cannot pass on files left by
        // the earlier unpack.
        foreach (string f in Directory.GetFiles(AppDataBackup.InitPathExtract())) File.Delete(f);
        Assert.False(AppDataBackup.UnpackAndExpandGameData(empty));
    }
}
