/*
 * Tests the desk forms (report, characteristic and blackmail) and the police they set off. Open
 * sits the player at the worktable, opens Tenant1's dossier page and a named form; Fill types
 * field values into that form; evidence is then dragged from the dossier onto it before Send.
 * Tenant and Result are looked up again on every read, so they follow the scene currently loaded.
 * Later tests drive the police and the tenants directly and collect every action seen while they
 * wait.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The worktable: report (J13), characteristic (J14), blackmail (J15); the police (J16).</summary>
public class WorktableTests
{
    static Npc Tenant
    {
        // Looked up on each access, so it returns the tenant of the current Game rather than one
        // from an earlier scene.
        get { return CommandRunner.Resolve("Tenant1").GetComponent<Npc>(); }
    }

    static ReportResult Result
    {
        // First throws when the list is empty, so Result is read only after a form has been sent.
        get { return ReportChecker.instance.reportResults.First(); }
    }

    /// <summary>The player sits at the desk, the book shows Ivan Petrov's page, a form opens.</summary>
    static Game Open(string form)
    {
        var game = Game.MainScreen();
        // The five-second wait lets the player reach the desk before the dossier entry is clicked.
        game.Do("click Lodge/Props/Worktable", "click Sit at the desk", "wait 5", "click DossierNpcInfo(Clone)", "click worktable/" + form);
        return game;
    }

    static void Fill(Game game, string form, params string[] fields)
    {
        // Fields come as name/value pairs and must hold an even count: ("Tenant", "Ivan Petrov")
        // becomes "set Form/Tenant Ivan Petrov".
        for (int i = 0; i < fields.Length; i += 2)
            game.Do("set " + form + "/" + fields[i] + " " + fields[i + 1]);
    }

    [Fact]
    public void ATrueReportBringsThePoliceTheArrestAndTheAward()
    {
        var game = Open("Report");
        var tenant = Tenant;
        // The action is added to the dossier so its Forbidden list has an item to drag.
        Dossier.instance.AddAction(tenant, Resources.Load<NPCAction>("watch_tv"));
        // Sending an empty form does nothing; cancelling gives the evidence back to the dossier.
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) RaportWindow(Clone)", "click RaportWindow(Clone)/Send", "click RaportWindow(Clone)/Cancel");
        Assert.Empty(ReportChecker.instance.reportResults);
        Assert.True(Dossier.instance.GetDossier(tenant).HasAction("watch_tv"));
        game.Do("wait 0.1", "click worktable/Report");
        Fill(game, "RaportWindow(Clone)", "Department", "Militia", "Tenant", "Ivan Petrov", "Apartment", "1", "Directive", "1", "Date", "01.03.84");
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) RaportWindow(Clone)");
        // Dragging the evidence onto the form takes it out of the dossier.
        Assert.False(Dossier.instance.GetDossier(tenant).HasAction("watch_tv"));
        int money = Funds.instance.money;
        game.Do("click RaportWindow(Clone)/Send", "wait 0.5");
        Assert.Contains("The report on Ivan Petrov is being checked.", game.Do("show Book/Results"));
        // While the report is being checked, no second report on this tenant can be filed.
        Assert.False(ReportChecker.instance.AvailableForRaport(tenant));

        Assert.True(game.Until(() => Result.Complete, 40));
        Assert.Equal(ReportResult.NpcPunishment.Arrest, Result.Punishment);
        // The arrest pays a 100 award, empties flat 1 and deactivates the tenant.
        Assert.Equal(money + 100, Funds.instance.money);
        Assert.Empty(CommandRunner.Resolve("apartment_01").GetComponent<Apartment>().roomers);
        Assert.False(tenant.gameObject.activeSelf);
        Assert.Contains("Verdict \"Arrested\"\n          VerdictMark\n          Money \"Award: $100\"", game.Do("show Book/Results"));
        Assert.True(game.Until(() => !CommandRunner.Resolve("PoliceCar/Model").activeSelf, 20));
        // Once the car has gone, no cop is left under the Police manager.
        Assert.DoesNotContain("Cop", game.Do("show Managers/Police"));
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void WithAPosterHungTheArrestEndsAndTheCarLeaves()
    {
        var game = Game.MainScreen(3);
        var tenant = Tenant;
        game.Do("click Hud/Shop", "click ShopWindow/Furniture/poster/Buy", "click ShopWindow/Close", "click apartment_01/Door", "click Knock", "wait 11");
        game.Do("click Tenant1", "wait 3", "click RightChoice", "click RightChoice4", "click RightChoice", "wait 0.1");
        // As in the dialogue tests, the poster is handed over and Until waits for it to hang
        // before the report is filed.
        Assert.True(game.Until(() => !Game.Get<PosterController>("apartment_01/PosterSpot").IsEmpty(), 20));
        game.Do("click Lodge/Props/Worktable", "click Sit at the desk", "wait 12", "click DossierNpcInfo(Clone)", "click worktable/Report");
        Dossier.instance.AddAction(tenant, Resources.Load<NPCAction>("watch_tv"));
        Fill(game, "RaportWindow(Clone)", "Department", "Militia", "Tenant", "Ivan Petrov", "Apartment", "1", "Directive", "1", "Date", "01.03.84");
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) RaportWindow(Clone)", "click RaportWindow(Clone)/Send");
        // Neither the cop on his way to the beat nor Ivan led to the car turns to the poster Ivan
        // hung; leading him, the cop walks on with no action of his own.
        var cop = Police.instance.Cops[0];
        // Until waits for the moment the cop leads the tenant with no action of his own and keeps
        // going; only then is the result awaited.
        Assert.True(game.Until(() => cop.CurrentAction == null && cop.Target == tenant.transform && cop.IsKeepGoing(), 60));
        Assert.True(game.Until(() => Result.Complete, 60));
        Assert.Equal(ReportResult.NpcPunishment.Arrest, Result.Punishment);
        Assert.True(game.Until(() => !CommandRunner.Resolve("PoliceCar/Model").activeSelf, 20));
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void ACharacteristicIsAcceptedAndAWrongOneFined()
    {
        var game = Open("Characteristic");
        Dossier.instance.AddItem(Tenant, Resources.Load<InventoryItemBase>("samizdat"));
        int money = Funds.instance.money;
        foreach (var job in new[] { "Hospital orderly", "Unemployed" })
        {
            Fill(game, "CharacteristicsWindow(Clone)", "Tenant", "Ivan Petrov", "Apartment", "1", "Family", "Single", "Job", job);
            game.Do("drag npc_dossier/Interests/DossierInterestView(Clone) CharacteristicsWindow(Clone)", "click CharacteristicsWindow(Clone)/Send", "wait 0.5");
            // Each send is checked at once, so the result is complete half a second later.
            Assert.True(Result.Complete);
            if (job == "Hospital orderly")
                game.Do("click worktable/Characteristic", "click Book/Dossier/Tab");
        }
        var page = game.Do("show Book/Results");
        // The wrong job costs 50, so the money ends 50 below its value before both sends, while
        // the first shows as accepted.
        Assert.Contains("Verdict \"Rejected. Findings: wrong job.\"\n          VerdictMark\n          Money \"Penalty: $50\"", page);
        Assert.Contains("Title \"Characteristic No. 0\"\n          Date \"Date: 01.03.84\"\n          Subject \"Subject: Ivan Petrov\"\n          Verdict \"Accepted.\"", page);
        Assert.Equal(money - 50, Funds.instance.money);
    }

    [Fact]
    public void BlackmailIsPaidOrRefusedAndTheSignFollows()
    {
        var game = Open("Blackmail");
        // Ten times faster: the tenant may answer only after his working day.
        game.Do("click SpeedUp");
        var tenant = Tenant;
        var flat = CommandRunner.Resolve("apartment_01").GetComponent<Apartment>();
        var table = CommandRunner.Resolve("apartment_01/Props/Table").GetComponent<SearchableProps>();
        // Cancelling before a tenant is chosen gives the evidence back to its dossier.
        Dossier.instance.AddAction(tenant, Resources.Load<NPCAction>("watch_tv"));
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) BlackmailWindow(Clone)", "click BlackmailWindow(Clone)/Cancel", "wait 0.1", "click worktable/Blackmail");
        // After Cancel the evidence is back, and the form is opened again for the two real rounds.
        Assert.True(Dossier.instance.GetDossier(tenant).HasAction("watch_tv"));
        foreach (var apartment in new[] { "2", "1" })
        {
            // The evidence is added again each round, because sending takes it.
            Dossier.instance.AddAction(tenant, Resources.Load<NPCAction>("watch_tv"));
            Fill(game, "BlackmailWindow(Clone)", "Tenant", "Ivan Petrov", "Apartment", apartment, "Directive", "1", "Date", "01.03.84", "Demand", "$100");
            game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) BlackmailWindow(Clone)", "click BlackmailWindow(Clone)/Send", "wait 0.1");
            // The letter shows in the flat while he decides and is gone once the result completes.
            Assert.True(flat.m_Blackmail.activeSelf);
            Assert.Contains("Ivan Petrov has found the letter.", game.Do("show Book/Results"));
            Assert.True(game.Until(() => Result.Complete, 15));
            Assert.False(flat.m_Blackmail.activeSelf);
            // Sent to flat 2 he refuses and sent to flat 1 he pays, so only the second round
            // succeeds.
            Assert.Equal(apartment == "1", Result.Success);
            if (apartment == "2")
            {
                Assert.Contains("Ivan Petrov refused to pay.", game.Do("show Book/Results"));
                game.Do("wait 4", "click worktable/Blackmail", "click Book/Dossier/Tab");
                // After the refusal the form is reopened for the next round, and no money lies on
                // his table.
                Assert.Null(table.Inventory.Find("money_100"));
            }
        }
        Assert.Contains("Ivan Petrov paid.", game.Do("show Book/Results"));
        // The paid 100 appears on the flat's table, and taking it adds 100 to the player's money.
        Assert.True(game.Until(() => table.Inventory.Find("money_100") != null, 10));
        int money = Funds.instance.money;
        Player.instance.TakeItem(table.Inventory.Find("money_100"));
        game.Do("wait 1");
        Assert.Equal(money + 100, Funds.instance.money);
    }

    [Fact]
    public void BlackmailWithEvidenceCompromisingTheTenantPickedLastNeedsNoDirective()
    {
        var game = Game.MainScreen();
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02", "click RentWindow/Ads/Ad(Clone)/Rent");
        // Ivan's foreign jeans compromise him, not Anna.
        var jeans = Resources.Load<InventoryItem>("Items/jeans");
        // The tenant's compromising items are set to the jeans alone, so the evidence compromises
        // him and no one else.
        Tenant.Data.Сompromising = new[] { jeans };
        Dossier.instance.AddItem(Tenant, jeans);
        game.Do("click Lodge/Props/Worktable", "click Sit at the desk", "wait 5", "click DossierNpcInfo(Clone)", "click worktable/Blackmail");
        Fill(game, "BlackmailWindow(Clone)", "Tenant", "Anna Sidorova", "Apartment", "1", "Demand", "$100");
        game.Do("drag npc_dossier/Forbidden/DossierForbiddenItemView(Clone) BlackmailWindow(Clone)");
        var send = Game.Get<UnityEngine.UI.Button>("BlackmailWindow(Clone)/Send");
        // With Tenant2 chosen and no directive given, Send stays disabled; naming Tenant1 instead
        // enables it without one.
        Assert.False(send.interactable);
        game.Do("set BlackmailWindow(Clone)/Tenant Ivan Petrov");
        Assert.True(send.interactable);
    }

    [Fact]
    public void PoliceSearchFinesATenantThenBeatsAndArrestsThePlayer()
    {
        Random.InitState(7);
        var game = new Game("main_screen");
        var seen = new System.Collections.Generic.HashSet<string>();
        game.Do("wait 0.5", "click Telegram/Send");
        // The house's data put foreign jeans in Ivan's bed; the search finds and takes them.
        var bed = CommandRunner.Resolve("apartment_01/Props/Bed").GetComponent<SearchableProps>();
        Assert.NotNull(bed.Inventory.Find("jeans"));
        game.Do("click Cheats/PoliceSearch");
        // The set gathers each action the tenant takes while Until evaluates the lambda, and the
        // wait ends once npc_penalty has been seen.
        Assert.True(game.Until(() =>
        {
            if (Tenant.CurrentAction != null)
                seen.Add(Tenant.CurrentAction.name);
            return seen.Contains("npc_penalty");
        }, 40));
        Assert.Null(bed.Inventory.Find("jeans"));
        var car = CommandRunner.Resolve("PoliceCar/Model");
        // Called while the car drives away, the police come back once it is gone.
        Assert.True(game.Until(() => car.activeSelf && !Police.instance.Cops.Any(c => c.gameObject.activeSelf), 30));

        int money = Funds.instance.money;
        Police.instance.StartBeatPlayer(null);
        // The beating costs the player exactly 300, which is what Until waits for.
        Assert.True(game.Until(() => Funds.instance.money == money - 300, 60));
        Assert.True(game.Until(() => !car.activeSelf, 30));
        Police.instance.StartArrestPlayer(null);
        // Once the car has gone, arresting the player ends on the Arrest final screen.
        Assert.True(game.Until(() => CommandRunner.Resolve("FinalScreen/Arrest").activeSelf, 40));
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void AKilledTenantsBodyIsRemovedAndTheKillerArrested()
    {
        var game = Game.MainScreen();
        var anna = Game.Get<Npc>("Tenant2");
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02", "click RentWindow/Ads/Ad(Clone)/Rent");
        // Until waits for Tenant2 to reach her own flat before she is visited.
        Assert.True(game.Until(() => anna.CurrentApartment == anna.apartment, 40));
        // Told of Ivan's report, Anna kills him: the police take his body away and her to the car.
        game.Do("wait 5", "click apartment_02/Door", "click Knock", "wait 8", "click Tenant2", "wait 3", "click LeftChoice", "click LeftChoice2", "click LeftChoice");
        var seen = new System.Collections.Generic.HashSet<string>();
        Assert.True(game.Until(() =>
        {
            // Each evaluation records the cops' and Tenant2's current actions as "name action"
            // strings, so the whole sequence can be checked afterwards.
            foreach (var npc in Police.instance.Cops.Append(anna).Where(n => n.CurrentAction != null))
                seen.Add(npc.name + " " + npc.CurrentAction.name);
            return !Tenant.gameObject.activeSelf && !anna.gameObject.activeSelf;
        }, 80));
        // By the end Tenant1 is dead, both tenants are inactive and both flats are empty.
        Assert.True(Tenant.Dead);
        Assert.Contains("Tenant2 kill_neighbour", seen);
        Assert.Contains(seen, s => s.EndsWith("cop_remove_body"));
        Assert.Contains("Tenant2 npc_beaten", seen);
        Assert.Empty(Game.Get<Apartment>("apartment_01").roomers);
        Assert.Empty(Game.Get<Apartment>("apartment_02").roomers);
        Assert.True(game.Until(() => !CommandRunner.Resolve("PoliceCar/Model").activeSelf, 30));
        Assert.Equal("", game.Runner.Log);
    }

    [Fact]
    public void AKillerArrestedWhereThePoliceCarStopsIsTakenAndTheCarLeaves()
    {
        var game = Game.MainScreen();
        var anna = Game.Get<Npc>("Tenant2");
        game.Do("click apartment_02", "click MessageBox/Window/Ok", "wait 6", "click apartment_02", "click RentWindow/Ads/Ad(Clone)/Rent");
        // Until waits for Tenant2 to stop being paused before she is clicked.
        Assert.True(game.Until(() => !anna.IsPaused(), 20));
        // Told of the report on the street as she comes from the bus, Anna kills Ivan on his way to
        // work, where the car stops: she stands by the car before she is arrested.
        game.Do("wait 2", "click Tenant2", "wait 3", "click RightChoice", "click RightChoice2", "click RightChoice");
        // Until waits until Tenant1 is dead and the car has gone.
        Assert.True(game.Until(() => Tenant.Dead && !CommandRunner.Resolve("PoliceCar/Model").activeSelf, 60));
        Assert.False(Tenant.gameObject.activeSelf);
        Assert.False(anna.gameObject.activeSelf);
        Assert.Empty(Game.Get<Apartment>("apartment_02").roomers);
        Assert.Equal("", game.Runner.Log);

        // The next day runs on without him, though a quest has him for its giver.
        game.Do("click SpeedUp");
        // At ten times speed day 2 arrives, and sending its telegram must log no exception.
        Assert.True(game.Until(() => TimeManager.instance.day == 2, 30));
        game.Do("click Telegram/Send", "wait 1");
        Assert.DoesNotContain("Exception", game.Runner.Log);
    }

    [Fact]
    public void ReportChecksEachPointAndFinesAWrongOneAtOnce()
    {
        var game = new Game("main_screen");
        game.Do("wait 0.5", "click Telegram/Send");
        var tenant = Tenant;
        var tv = new DossierItem(Resources.Load<NPCAction>("watch_tv"), tenant);
        var militia = LC.T(577);
        // Each case changes one field of a base report (the militia department, flat 1, directive
        // 1, date 01.03.84 and watch_tv evidence), and the expected findings match the cases in
        // order.
        var cases = new[]
        {
            new Raport(tenant, LC.T(578), 1, 1, "01.03.84", new[] { tv }),
            new Raport(tenant, militia, 2, 1, "01.03.84", new[] { tv }),
            new Raport(tenant, militia, 1, 2, "01.03.84", new[] { tv }),
            new Raport(tenant, militia, 1, 1, "02.03.84", new[] { tv }),
            new Raport(tenant, militia, 1, 1, "01.03.84", new[] { new DossierItem(Resources.Load<NPCAction>("eat"), tenant) }),
            new Raport(tenant, militia, 1, 1, "01.03.84", new DossierItem[0]),
        };
        Assert.Equal(new[] { "wrong department.", "wrong apartment.", "no such directive.", "wrong date of the directive.", "the evidence breaks no point of the directive.", "the evidence breaks no point of the directive." },
            cases.Select(r => r.Check(0)).Select(r => r.Success ? "" : r.Message.Substring("Findings: ".Length)));

        int money = Funds.instance.money;
        // The wrong-flat report is added directly, completes after one short wait and is fined 50.
        ReportChecker.instance.AddRaport(cases[1]);
        game.Do("wait 0.1");
        Assert.True(Result.Complete);
        Assert.Equal(money - 50, Funds.instance.money);
        // Once checked, the tenant is open to reports again.
        Assert.True(ReportChecker.instance.AvailableForRaport(tenant));
        var woman = new Characteristic(tenant, LC.T(578), 1, NPCData.NPCGender.Woman, null, tenant.Job, new DossierInterest[0]);
        // A characteristic giving Woman as this tenant's sex fails with wrong sex.
        Assert.Contains("wrong sex.", woman.Check(0).Message);
    }
}
