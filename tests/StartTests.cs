/*
 * Checks start-up and data loading. A new device must load every table and open the country
 * screen. A bad table must be logged and dropped while still counting as downloaded. A player's
 * attributes must follow the base, upgrade, star and equipment rule. TextConst.Decode must turn a
 * file of byte values into text and rewrite the file with it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewDeviceLoadsTheGameDataAndOpensTheCountryScreen()
    {
        // Console output is captured during start-up because the table loaders report there; the
        // finally block restores it even if Start throws.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Game.Start("new-device");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.True(UICountry.Visible);
        Assert.False(UILoading.Visible);
        Assert.False(UIMain.Visible);
        Assert.Equal(0, TeamManager.Team.Lv);
        // Eleven tables must report that they finished, and none may report an error.
        Assert.Equal(11, log.ToString().Split('\n').Count(line => line.Contains("parsed finished")));
        Assert.DoesNotContain("parsed error", log.ToString());
        Assert.DoesNotContain("Length error", log.ToString());
        // There are thirty-two countries, each with a button labelled by its name, and the last
        // one must have a non-empty name.
        Assert.Equal(32, TeamManager.Countrys.Length);
        for (int i = 0; i < TeamManager.Countrys.Length; i++)
            Assert.Equal(TeamManager.CountryName(i), Game.Label("UICountry/Window/Countrys/" + i));
        Assert.NotEqual(string.Empty, TeamManager.CountryName(31));
    }

    [Fact]
    public void ABrokenTableIsLoggedAndTheLoadingGoesOn()
    {
        Game.Start("broken-table");
        // onDataReady is private, so it is reached by reflection and fed an items table whose
        // second entry has a non-numeric ID.
        MethodInfo onDataReady = typeof(TeamManager).GetMethod("onDataReady", BindingFlags.NonPublic | BindingFlags.Static);
        int before = TeamManager.DItems.Count;
        // The counter is reset so the assertion below shows that this one call counted the file.
        TeamManager.DownloadedFileNumber = 0;
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            onDataReady.Invoke(null, new object[] { "items", "[{\"ID\":99001},{\"ID\":\"not a number\"}]" });
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("[Item parsed error]", log.ToString());
        // The whole table is dropped, so even the valid ID 99001 is absent and the item count is
        // unchanged.
        Assert.False(TeamManager.DItems.ContainsKey(99001));
        Assert.Equal(before, TeamManager.DItems.Count);
        Assert.Equal(1, TeamManager.DownloadedFileNumber);
    }

    [Fact]
    public void AttributesAreBasePlusLevelTimesUpgradeTimesStarPlusEquipment()
    {
        Game.Start("attributes");
        TGreatPlayer great = TeamManager.GreatPlayers.First(p => p.Position == 2);
        TItemData shoes = TeamManager.DItems.Values.First(i => i.Effect == 11);
        var player = new TPlayerAttribute(0) { ID = great.ID, Lv = 3, Star = 2, Equipments = new[] { 0, shoes.ID } };

        TeamManager.GetAttribute(ref player);

        // Row within the attribute tables: group 1 of four rows, offset by GrowKind 1..4; e.g.
        // GrowKind 3 gives row 6.
        int row = 1 * 4 + great.GrowKind - 1;
        // Base value plus the great player's own value plus three levels of upgrade, times the
        // star count 2.
        float shoot = (TeamManager.BaseAttributeData[row].Shoot + great.Shoot + 3 * TeamManager.UpgradeData[row].Shoot) * 2f;
        float speed = (TeamManager.BaseAttributeData[row].Speed + great.Speed + 3 * TeamManager.UpgradeData[row].Speed) * 2f;
        // Effect 11 adds Value to Shoot. An Effect2 of 11 or 17 adds Value2 to Shoot, and 12 or 17
        // adds it to Speed; results are compared to three decimals.
        Assert.Equal(shoot + shoes.Value + (shoes.Effect2 == 11 || shoes.Effect2 == 17 ? shoes.Value2 : 0), player.Attr.Shoot, 3);
        Assert.Equal(speed + (shoes.Effect2 == 12 || shoes.Effect2 == 17 ? shoes.Value2 : 0), player.Attr.Speed, 3);
    }

    [Fact]
    public void DecodeTurnsAFileOfByteValuesIntoItsText()
    {
        string file = Path.GetTempFileName();
        // One byte value per line.
        File.WriteAllText(file, "72\n105\n226\n130\n172\n");

        // Decoding also rewrites the file with the decoded text.
        Assert.Equal("Hi€", TextConst.Decode(file));
        Assert.Equal("Hi€", File.ReadAllText(file));
        // 256 does not fit in a byte, so decoding throws OverflowException and leaves the file as
        // it was.
        File.WriteAllText(file, "72\n256\n");
        Assert.Throws<OverflowException>(() => TextConst.Decode(file));
        Assert.Equal("72\n256\n", File.ReadAllText(file));
        File.Delete(file);
    }
}
