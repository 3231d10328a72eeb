using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Renting and moving (J6), the shop and furniture (J8), the inventory and searching props (J9).</summary>
public class ShopTests
{
    static int Held(string item)
    {
        var held = Player.instance.inventory.Find(item);
        return held != null ? held.count : 0;
    }

    [Fact]
    public void ARepairedFreeFlatListsTheCandidateAndTheBusBringsHerHome()
    {
        var game = Game.MainScreen();
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02");
        var window = game.Do("show RentWindow");
        Assert.Contains("Cost \"Rent: $100\"", window);
        Assert.Contains("Name \"Anna Sidorova\"", window);
        Assert.Contains("Job \"Factory worker\"", window);

        game.Do("click RentWindow/Ads/Ad(Clone)/Rent");
        var anna = Game.Get<Npc>("Tenant2");
        Assert.Equal(new[] { anna }, Game.Get<Apartment>("apartment_02").roomers);
        Assert.Empty(NPCRespawnController.instance.ads);
        Assert.False(CommandRunner.Resolve("RentWindow").activeSelf);
        Assert.True(anna.IsPaused());
        // Letting the flat completes the side quest: $100 for the repair, $50 reward.
        Assert.True(Game.Get<Quest>("RentFlat").complete);
        Assert.Equal(950, Funds.instance.money);
        // A rented flat opens nothing.
        game.Do("click apartment_02");
        Assert.False(CommandRunner.Resolve("RentWindow").activeSelf);
        // She waits for the bus, which lets her out at its stop; she walks in at her door.
        Assert.True(game.Until(() => !anna.IsPaused(), 13));
        Assert.InRange(anna.transform.position.x, -4.5f, -3.5f);
        Assert.True(game.Until(() => anna.transform.position.x > 3.5f, 10));
        // Her door is locked behind her.
        Assert.False(Game.Get<Door>("apartment_02/Door").FullPermission);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void QuestActionsMoveATenantInAndTheOtherOutOnTheBus()
    {
        var game = Game.MainScreen();
        var ivan = Game.Get<Npc>("Tenant1");
        var anna = Game.Get<Npc>("Tenant2");
        var flat = Game.Get<Apartment>("apartment_01");
        new MoveinNpc { Candidate = anna.Data, ApartmentU = Game.Get<Apartment>("apartment_02").m_Settings }.Run();
        new MoveoutApartment { apartment = flat.m_Settings }.Run();
        Assert.Equal(anna.apartment, Game.Get<Apartment>("apartment_02"));

        // Ivan walks to the stop, moves out there and leaves with the bus.
        Assert.True(game.Until(() => flat.IsEmpty(), 15));
        Assert.Equal("RecentNpcs/Tenant1", CommandRunner.PathOf(ivan.gameObject));
        Assert.True(game.Until(() => !ivan.IsVisible(), 15));
        Assert.True(game.Until(() => !ivan.gameObject.activeSelf, 20));
        Assert.False(ivan.Settler);
        // His flat is cleared out: what the furniture held is in the box, the flat needs repair.
        Assert.True(game.Until(() => !flat.repaired, 5));
        Assert.Contains(flat.m_OutBox.Inventory, i => i.name == "letter");
        Assert.True(flat.m_OutBox.gameObject.activeSelf);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void TheShopSellsForMoneyOrStatePointsIntoTheInventory()
    {
        var game = Game.MainScreen();
        game.Do("click Hud/Shop");
        Assert.Contains("Money\n    Text \"10\"\n    Sign <money>", game.Do("show ShopWindow/Furniture/poster"));
        Assert.Contains("StatePoints\n    Text \"100\"\n    Sign <statepoints>", game.Do("show ShopWindow/Furniture/picture"));
        Assert.Contains("Inventory [x]", game.Do("show Hud"));

        game.Do("click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Devices/tap/Buy", "click ShopWindow/Furniture/picture/Buy");
        // The piano costs more than the player has: its button does nothing.
        game.Do("click ShopWindow/Furniture/piano/Buy", "click ShopWindow/Furniture/piano/Select");
        Assert.Equal(930, Funds.instance.money);
        Assert.Equal(200, Funds.instance.statePoints);
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { "poster", "tap", "picture", "piano" }.Select(Held));
        Assert.Contains("Description \"Piano\n\nAn upright piano.\"", game.Do("show ShopWindow/Description"));
        Assert.Contains("Icon <picture>", game.Do("show Inventory/Panel/List"));

        game.Do("click ShopWindow/Close");
        Assert.False(CommandRunner.Resolve("ShopWindow").activeSelf);
        Assert.False(CommandRunner.Resolve("Inventory/Panel").activeSelf);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void FurnitureGoesIntoTheChosenCellOrAFreeOneOfItsSize()
    {
        var game = Game.MainScreen();
        // A cell's shop button opens the shop for that cell; a piece of its size bought stands in it.
        game.Do("click Hud/Furniture", "click Stand/Cell/Canvas/Shop", "click ShopWindow/Pieces/TV", "click ShopWindow/Close");
        Assert.True(Game.Get<FurnitureCell>("Stand/Cell").IsEmpty());
        game.Do("click Slot/Cell/Canvas/Shop", "click ShopWindow/Pieces/TV");
        Assert.Equal(0, Time.timeScale);
        game.Do("click Hud/Furniture", "wait 0.1");
        Assert.Equal("TV(Clone)", Game.Get<FurnitureCell>("Slot/Cell").Item.name);
        Assert.Equal(920, Funds.instance.money);
        Assert.False(CommandRunner.Resolve("ShopWindow").activeSelf);

        // From the HUD's shop the piece follows the cursor: only a free cell of its size takes it.
        game.Do("click Hud/Shop", "click ShopWindow/Pieces/Wardrobe", "click Stand/Cell");
        Assert.True(Game.Get<FurnitureCell>("Stand/Cell").IsEmpty());
        Assert.True(Game.Get<Collider>("Corner/Cell").enabled);
        Assert.False(Game.Get<Collider>("Slot/Cell").enabled);
        game.Do("click Corner/Cell");
        Assert.Equal("Wardrobe(Clone)", Game.Get<FurnitureCell>("Corner/Cell").Item.name);
        Assert.Equal(870, Funds.instance.money);
        // A piece that cannot be paid for is not taken.
        Funds.instance.AddMoney(-800);
        game.Do("click Hud/Shop", "click ShopWindow/Pieces/TV");
        Assert.Null(FurnitureController.instance.GetCursorItem());
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void SearchingTheLodgeShelfListsItsItemsAndTakingIsNoTheft()
    {
        var game = Game.MainScreen();
        game.Do("click Lodge/Props/Shelf", "click Search");
        Assert.True(game.Until(() => CommandRunner.Resolve("PropsInventoryWindow").activeSelf, 12));
        var props = game.Do("show PropsInventoryWindow");
        Assert.Contains("Caption \"Shelf\"", props);
        Assert.Contains("Icon <newspaper>", props);
        Assert.True(TimeManager.instance.paused);

        game.Do("click PropsInventoryWindow/List/toolkit/Select");
        Assert.Contains("Tool kit\n\nMends broken furniture.", game.Do("show PropsInventoryWindow/Description"));
        game.Do("click PropsInventoryWindow/Take", "wait 0.1");
        Assert.DoesNotContain("toolkit", game.Do("show PropsInventoryWindow/List"));
        Assert.Contains("Icon <toolkit>", game.Do("show Inventory/Panel/List"));
        Assert.Equal(0, Player.instance.Penalties);

        // Escape closes the inventory beside it, then the window.
        game.Do("key Escape");
        Assert.False(CommandRunner.Resolve("Inventory/Panel").activeSelf);
        game.Do("key Escape");
        Assert.False(CommandRunner.Resolve("PropsInventoryWindow").activeSelf);
        // Standing at the shelf, the player does not take the click meant for it.
        Assert.Contains("Search", game.Do("click Lodge/Props/Shelf", "show PlayerActionsUI"));
        Assert.False(TimeManager.instance.paused);
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void TheFirstTheftWarnsAndTheftsPastTheLimitBringThePenalty()
    {
        var game = Game.MainScreen();
        var flat = Game.Get<Apartment>("apartment_01");
        Assert.True(game.Until(() => !Game.Get<Npc>("Tenant1").IsVisible() && !flat.GetBoundedNpcs().Any(), 40));
        game.Do("click apartment_01/Door", "click Unlock the door", "wait 6", "click apartment_01/Props/Wardrobe", "click Search");
        Assert.True(game.Until(() => CommandRunner.Resolve("PropsInventoryWindow").activeSelf, 8));

        // The letter is worth nothing: no theft. The newspaper is: a warning, nothing taken.
        game.Do("click PropsInventoryWindow/List/letter/Select", "click PropsInventoryWindow/Take");
        game.Do("click PropsInventoryWindow/List/newspaper/Select", "click PropsInventoryWindow/Take");
        Assert.Contains("Taking things from a tenant's home is theft.", game.Do("show MessageBox"));
        Assert.Equal(new[] { 1, 0 }, new[] { "letter", "newspaper" }.Select(Held));
        game.Do("click MessageBox/Window/Ok");
        foreach (var item in new[] { "newspaper", "toolkit", "tap" })
            game.Do("click PropsInventoryWindow/List/" + item + "/Select", "click PropsInventoryWindow/Take");
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "newspaper", "toolkit", "tap" }.Select(Held));
        Assert.Equal(0, Player.instance.Penalties);
        Assert.Equal("", game.Runner.Log);

        // The fourth theft (4 today x 4 in all > StealLimit 10) is caught: the loot is taken back.
        game.Do("click PropsInventoryWindow/List/camera/Select", "click PropsInventoryWindow/Take");
        Assert.Equal(1, Player.instance.Penalties);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, new[] { "letter", "newspaper", "toolkit", "tap", "camera" }.Select(Held));
        Assert.False(CommandRunner.Resolve("PropsInventoryWindow").activeSelf);
        Assert.False(flat.Access);
        Assert.Empty(flat.SomethingLost);

        // The police come to scold the thief, then drive off.
        Assert.True(game.Until(() => CommandRunner.Resolve("PoliceCar/Model").activeSelf, 20));
        Assert.True(game.Until(() => !CommandRunner.Resolve("PoliceCar/Model").activeSelf, 60));
        Assert.Equal("", game.Runner.Log);

        // The Ministry on the phone forgives it.
        game.Do("click Phone", "click Answer the phone", "wait 8", "click RightChoice", "click RightChoice", "click RightChoice");
        Assert.Equal(0, Player.instance.Penalties);
    }
}
