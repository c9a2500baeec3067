// The mall from the hub's Money, Diamond and Store buttons: money bought with diamonds, and
// diamond packs through billing, which answers unpaid.
using UnityEngine;
using Xunit;

public class MallTests
{
    /// <summary>
    /// Prefix of the mall's numbered slots; the tests reach money slots 5, 6 and 7 and the diamond
    /// pack slot 3 by appending the index.
    /// </summary>
    private const string Slot = "UIMall/Window/StoreView/Anchor/StoreOffset/";

    /// <summary>
    /// Presses a hub button, gives the UI half a second and asserts at once that the mall came up,
    /// so later slot presses never land on a closed window.
    /// </summary>
    private static void open(string button)
    {
        Game.Press(button);
        Game.Frames(0.5f);
        Assert.True(UIMall.Visible);
    }

    /// <summary>
    /// Presses a slot and confirms its dialog without waiting for the reply; each caller waits on
    /// whatever state it expects the server's answer to change.
    /// </summary>
    private static void buy(int slot)
    {
        Game.Press(Slot + slot);
        Game.Frames(0.5f);
        Game.Press("UIDialog/Window/Mode1/Yes");
    }


    [Fact]
    public void TheMoneyButtonOpensTheMallWhereMoneyIsBoughtWithDiamonds()
    {
        Game.NewTeam("mall-money");
        int money = TeamManager.Team.Money, diamond = TeamManager.Team.Diamond, max = TeamManager.MaxMoney();
        open("UIMain/TopLeft/Money");

        // The three money offers are a tenth of the till, half of it, and whatever fills it from
        // current money; with a maximum of 100000 and 20000 money they would read 10000, 50000 and
        // 80000.
        int[] amounts = { max / 10, max / 2, max - money };
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Game.Shown(Slot + (5 + i)));
            Assert.Equal(amounts[i].ToString(), Game.Label(Slot + (5 + i) + "/Info"));
            Assert.Equal(TeamManager.ComputeMoneyDiamond(amounts[i]).ToString(), Game.Label(Slot + (5 + i) + "/Price"));
        }
        // Slot 6 is the half-till offer, so its confirm text is formatted with amounts[1].
        Game.Press(Slot + 6);
        Game.Frames(0.5f);
        Assert.Equal(string.Format(TextConst.S(127), amounts[1]), Game.Label("UIDialog/Window/LabelDialog"));
        Game.Press("UIDialog/Window/Mode1/Yes");
        // The purchase goes to the server and back, so the test waits for local money to move
        // before comparing it with the server copy in Game.Account.
        Game.Until(() => TeamManager.Team.Money != money);

        Assert.Equal(money + amounts[1], TeamManager.Team.Money);
        Assert.Equal(diamond - TeamManager.ComputeMoneyDiamond(amounts[1]), TeamManager.Team.Diamond);
        // After the reply the client and server copies must agree, and the hub's top-left labels
        // must show the new totals.
        Assert.Equal(TeamManager.Team.Money, Game.Account.Team.Money);
        Assert.Equal(TeamManager.Team.Diamond, Game.Account.Team.Diamond);
        Assert.Equal(TeamManager.Team.Money.ToString(), Game.Label("UIMain/TopLeft/Money/Label"));
        Assert.Equal(TeamManager.Team.Diamond.ToString(), Game.Label("UIMain/TopLeft/Diamond/Label"));

        Game.Press("UIMall/Window/Close");
        Game.Frames(0.5f);
        Assert.False(UIMall.Visible);
        Assert.True(UIMain.Visible);
    }

    [Fact]
    public void TheDiamondAndStoreButtonsOpenTheMallAndAFullTillHidesTheFillUpSlot()
    {
        Game.NewTeam("mall-buttons");
        open("UIMain/TopLeft/Diamond");
        // The Diamond button opens the same mall, with fill-up slot 7 offering the gap between the
        // maximum and current money.
        Assert.Equal((TeamManager.MaxMoney() - TeamManager.Team.Money).ToString(), Game.Label(Slot + "7/Info"));
        Game.Press("UIMall/Window/Close");
        Game.Frames(0.5f);

        // With the till already full the gap is zero, and slot 7 is hidden while slot 6 stays.
        TeamManager.Team.Money = TeamManager.MaxMoney();
        open("UIMain/TopRight/2");
        Assert.True(Game.Shown(Slot + "6"));
        Assert.False(Game.Shown(Slot + "7"));
    }

    [Fact]
    public void ADiamondPackIsLeftUnpaidUntilTheStoreReportsItPaid()
    {
        UIController controller = Game.NewTeam("mall-pack");
        int diamond = TeamManager.Team.Diamond;
        open("UIMain/TopLeft/Diamond");

        // Slot 3 is a diamond pack; pressing it starts billing without the HTTP wait screen, and
        // neither copy of the diamond count moves yet.
        Game.Press(Slot + 3);
        Game.Frames(1);
        Assert.False(UIWaitingHttp.Visible);
        Assert.Equal(diamond, TeamManager.Team.Diamond);
        Assert.Equal(diamond, Game.Account.Team.Diamond);

        // Only the billing component's completion credits the pack, adding PackDiamonds[3] to both
        // copies.
        controller.GetComponent<UnibillDemo>().CompletePurchase();
        Game.Until(() => TeamManager.Team.Diamond != diamond);
        Assert.Equal(diamond + GameServer.Server.PackDiamonds[3], TeamManager.Team.Diamond);
        Assert.Equal(TeamManager.Team.Diamond, Game.Account.Team.Diamond);
        Assert.Equal(TeamManager.Team.Diamond.ToString(), Game.Label("UIMain/TopLeft/Diamond/Label"));
    }

    [Fact]
    public void MoneyIsRefusedWithoutTheDiamondsAndCappedAtTheMaximum()
    {
        Game.NewTeam("mall-refused");
        int money = TeamManager.Team.Money, diamond = TeamManager.Team.Diamond, max = TeamManager.MaxMoney();
        open("UIMain/TopLeft/Money");
        int price = TeamManager.ComputeMoneyDiamond(max / 10);

        // The client knows it cannot pay: the hint, and no dialog.
        TeamManager.Team.Diamond = price - 1;
        // One diamond short, the client's own check shows hint 117 instead of opening the confirm
        // dialog.
        Game.Press(Slot + 5);
        Game.Frames(0.2f);
        Assert.Equal(TextConst.S(117), Game.Label("UIHint/Label"));
        Assert.False(Game.Shown("UIDialog"));

        // The server knows better than the client: it refuses.
        TeamManager.Team.Diamond = diamond;
        // Client diamonds are restored but the server copy stays one short, so only the server
        // sees the shortfall; it answers with a message and neither side's money changes.
        Game.Account.Team.Diamond = price - 1;
        buy(5);
        Game.Until(() => Game.Shown("UIMessage"));
        Assert.Equal("Not enough diamonds.", Game.Label("UIMessage/Window/Message"));
        Assert.False(UIWaitingHttp.Visible);
        Assert.Equal(money, Game.Account.Team.Money);
        Assert.Equal(price - 1, Game.Account.Team.Diamond);
        Assert.Equal(money, TeamManager.Team.Money);

        // More than fills the till: money stops at the maximum, the whole amount is charged.
        Game.Account.Team.Diamond = diamond;
        // The server's money sits one below the maximum while the client still holds the original
        // amount, so slot 7 offers max - money; the server caps the result at max yet charges
        // diamonds for the full max - money.
        Game.Account.Team.Money = max - 1;
        buy(7);
        Game.Until(() => TeamManager.Team.Money != money);
        Assert.Equal(max, TeamManager.Team.Money);
        Assert.Equal(diamond - TeamManager.ComputeMoneyDiamond(max - money), TeamManager.Team.Diamond);
    }

    [Fact]
    public void MoneyCostsDiamondsByTheTrainTimeTiers()
    {
        Game.Start("mall-tiers");
        // Each case pins the cost of one amount; 4999 and 5000 both cost 5 while 5001 costs 6, so
        // any remainder beyond whole blocks adds at least one diamond.
        Assert.Equal(1, TeamManager.ComputeMoneyDiamond(250));     // below a tier-2 block: tier 0's rate, rounded up
        Assert.Equal(5, TeamManager.ComputeMoneyDiamond(4999));
        Assert.Equal(5, TeamManager.ComputeMoneyDiamond(5000));    // one tier-2 block
        Assert.Equal(6, TeamManager.ComputeMoneyDiamond(5001));    // and the rest at tier 0's rate
        Assert.Equal(12, TeamManager.ComputeMoneyDiamond(12345));  // a tier-3 block and 2345 at tier 0's rate
        Assert.Equal(81, TeamManager.ComputeMoneyDiamond(95000));  // tier 4, four of tier 3, one of tier 2
        Assert.Equal(75, TeamManager.ComputeMoneyDiamond(100000)); // one tier-5 block, cheaper than two of tier 4
    }
}
