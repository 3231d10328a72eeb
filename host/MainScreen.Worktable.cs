/*
 * Builds the worktable window and its three form templates, and sets up the police: a car with
 * start, stop and end points on the street, waypoints near the stop, two cops and their action
 * assets. BuildWorktable stores the table in s_SceneGui. WireWorktable reads it back to attach the
 * Book and InventoryWindow parts and to add waypoints per flat, so it must run after
 * BuildWorktable. The apartment labels are gathered once and fed to all three templates. Every
 * form dropdown puts the empty choice at index 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The worktable (SceneGui/worktable, opened from the Lodge's desk) with its three forms, kept
    /// as templates: the report (RaportWindow), the characteristic and the blackmail. Each form's
    /// dropdowns start with the empty choice; option N of an apartment list is apartment N. Dossier
    /// evidence is dragged from the book onto a form. The police: a car on the street that races
    /// from the left to its stop under the house and on to the right, two cops who get out at the
    /// stop, and the cops' actions (Resources/Police). An arrested tenant is led to the car.
    /// </summary>
    public static partial class Scenes
    {
        static partial void BuildWorktable()
        {
            // Inside the callback handed to Engine.CreateAssets, adds a police_car_wp waypoint
            // under the PoliceCar prefab at Vector3.zero.
            Engine.CreateAssets(() => Way("police_car_wp", Build.Asset<GameObject>("Prefabs/PoliceCar").transform, Vector3.zero));
            // BuildPolice needs a GlobalWaypoints object to exist already. GameObject.Find returns
            // null when nothing matches, and the .transform call would then throw.
            BuildPolice();

            var table = Build.Ui("worktable", s_Gui.transform).AddComponent<Worktable>();
            var t = table.transform;
            // The tutorial gets an empty StepsViews array rather than null.
            table.gameObject.AddComponent<WorktableTutorial>().StepsViews = new GameObject[0];
            // Escape and the Close button both call Show(false).
            table.gameObject.AddComponent<CloseableWindow>().OnEscape.AddListener(() => table.Show(false));
            table.m_ReportButton = Build.Button(t, "Report", table.ShowReport, "$9300");
            table.m_CharacteristicButton = Build.Button(t, "Characteristic", table.ShowCharacteristics, "$9301");
            table.m_BlackmailButton = Build.Button(t, "Blackmail", table.ShowBlackmail, "$9302");
            Build.Button(t, "Close", () => table.Show(false), "$9303");
            // FindObjectsOfTypeAll also returns inactive objects and assets outside any loaded
            // scene, hence the isLoaded filter. Numbers of 0 or below are dropped. Sorting by
            // number means that with flats 1, 2 and 3 the labels come in that order, so after the
            // empty choice, option 2 is flat 2.
            var flats = Resources.FindObjectsOfTypeAll<Apartment>().Where(a => a.gameObject.scene.isLoaded && a.number > 0)
                .OrderBy(a => a.number).Select(a => a.m_Settings.m_Label).ToArray();
            table.m_ReportPrefab = ReportTemplate(flats);
            table.m_BlackmailPrefab = BlackmailTemplate(flats);
            table.m_CharacteristicsPrefab = CharacteristicTemplate(flats);
            // The table is hidden before being stored and is shown later through Show.
            table.gameObject.SetActive(false);
            s_SceneGui.m_Worktable = table;
        }

        /// <summary>
        /// The book and the inventory the worktable shows and hides; each flat's door gets the
        /// cops' waypoint outside it, its blackmail sign the spot inside where the tenant reads the letter.
        /// </summary>
        static partial void WireWorktable()
        {
            var table = s_SceneGui.m_Worktable;
            table.m_Book = Part<Book>();
            table.m_Inventory = Part<InventoryWindow>();
            // Only flats with a blackmail sign are visited. First throws if a flat has no waypoint
            // named door_out or door_in. Passing true to GetComponentsInChildren includes inactive
            // waypoints too.
            foreach (var flat in Resources.FindObjectsOfTypeAll<Apartment>().Where(a => a.gameObject.scene.isLoaded && a.m_Blackmail != null))
            {
                var ways = flat.GetComponentsInChildren<WayPoint>(true);
                var door = ways.First(w => w.name == "door_out").transform;
                // The outside waypoint is put under door_out's parent at door_out's world
                // position.
                Way("outside_way_point", door.parent, door.position);
                // The blackmail waypoint hangs under the sign but sits at door_in's position.
                Way("blackmail_wp", flat.m_Blackmail.transform, ways.First(w => w.name == "door_in").transform.position);
            }
        }

        static void BuildPolice()
        {
            var police = Part<global::Police>();
            var global = GameObject.Find("GlobalWaypoints").transform;
            // The car begins at x -22, the same spot as car_start. It drives to car_stop at x 3
            // and car_end at x 22, all at height Street.
            var car = Build.Obj("PoliceCar", global, new Vector3(-22, Street, 0)).AddComponent<PoliceCar>();
            car.gameObject.layer = IgnoreRaycast;
            // The box is 3 by 1.5 by 2, with its center raised by half its height, 0.75, so it
            // rests on the car's origin instead of straddling it.
            Build.Box(car.gameObject, new Vector3(3, 1.5f, 2), true).center = new Vector3(0, 0.75f, 0);
            // The car moves at speed 10, four times the cops' 2.5.
            car.gameObject.AddComponent<NavMeshAgent>().speed = 10;
            car.m_Animator = Build.Obj("Model", car.transform).AddComponent<Animator>();
            car.m_StartWayPoint = Build.Obj("car_start", global, new Vector3(-22, Street, 0)).transform;
            car.m_StopWayPoint = Build.Obj("car_stop", global, new Vector3(3, Street, 0)).transform;
            car.m_EndWayPoint = Build.Obj("car_end", global, new Vector3(22, Street, 0)).transform;
            // Four car waypoints sit at x 2, 2.5, 3.5 and 4 around the stop at x 3. police_wp also
            // sits at 3, and prison_wp shares 3.5 with one of them.
            foreach (var x in new[] { 2, 2.5f, 3.5f, 4 })
                Way("police_car_wp", global, new Vector3(x, Street, 0));
            police.Car = car;
            police.PoliceWaypoint = Way("police_wp", global, new Vector3(3, Street, 0)).GetComponent<WayPoint>();
            police.PlayerWaypoint = Way("prison_wp", global, new Vector3(3.5f, Street, 0)).GetComponent<WayPoint>();
            police.Cops = new[] { Cop("Cop1", police.transform), Cop("Cop2", police.transform) };
            // Each cop action is loaded by name from Police/. player_escort is a PlayerAction, not
            // an NPCAction, so it is loaded directly instead of through PoliceAction.
            police.CopOpenDoorAction = PoliceAction("cop_open_door");
            police.CopSearchAction = PoliceAction("cop_search");
            police.CopFindAction = PoliceAction("cop_find");
            police.CopBeatAction = PoliceAction("cop_beat");
            police.CopKickAction = PoliceAction("cop_kick");
            police.CopGotoCarAction = PoliceAction("cop_go_to_car");
            police.NpcEscortAction = PoliceAction("npc_escort");
            police.CopRemoveBody = PoliceAction("cop_remove_body");
            police.CopPenaltyNpc = PoliceAction("cop_penalty_npc");
            police.CopBeatPlayerAction = PoliceAction("cop_beat_player");
            police.CopOffencePlayerAction = PoliceAction("cop_offence_player");
            police.PlayerEscortAction = Build.Asset<PlayerAction>("Police/player_escort");
        }

        static NPCAction PoliceAction(string name)
        {
            return Build.Asset<NPCAction>("Police/" + name);
        }

        /// <summary>A cop waits at the station, off the street to the left, until the car brings him.</summary>
        static Npc Cop(string name, Transform parent)
        {
            // x -30 is eight units left of the car's start at -22.
            var go = Build.Obj(name, parent, new Vector3(-30, Street, 0));
            go.tag = "Cop";
            // The UID is the object name itself, Cop1 or Cop2.
            go.AddComponent<UniqueId>().UID = name;
            var cop = go.AddComponent<Npc>();
            // The data path uses the lower-cased name, so Cop1 loads Police/cop1.
            cop.Data = Build.Asset<NPCData>("Police/" + name.ToLower());
            cop.ActionsList = Build.Asset<NPCActionsData>("Police/cop_actions");
            cop.Settler = true;
            cop.NoSaveLoad = true;
            Body(go, new Vector3(0.8f, 1.8f, 1.6f), true);
            go.AddComponent<NavMeshAgent>().speed = 2.5f;
            go.AddComponent<OutlineSpriteEffect>();
            // Anchor sits 2.2 above the cop's origin, higher than the 1.8-tall body.
            cop.Anchor = Build.Obj("Anchor", go.transform, go.transform.position + new Vector3(0, 2.2f, 0)).transform;
            return cop;
        }

        /// <summary>A dropdown: the empty choice, then the options; its caption shows "$N" texts translated.</summary>
        static DropdownEx Dropdown(Transform parent, string name, params string[] options)
        {
            var dropdown = Build.Ui(name, parent).AddComponent<DropdownEx>();
            dropdown.captionText = Build.Ui("Caption", dropdown.transform).AddComponent<LocalizedText>();
            // Prepends "" so index 0 is always the empty choice. Dropdown(t, "Family", "$9305")
            // gives "" then "$9305".
            dropdown.options.AddRange(new[] { "" }.Concat(options).Select(o => new DropdownEx.OptionData(o)));
            return dropdown;
        }

        static Outline DropEffect(GameObject go)
        {
            var outline = go.AddComponent<Outline>();
            // Created disabled, so no outline shows until the form enables its m_SelectEffect.
            outline.enabled = false;
            return outline;
        }

        static RaportWindow ReportTemplate(string[] flats)
        {
            return Build.Template("RaportWindow", go =>
            {
                var t = BookRoot(go);
                var window = go.AddComponent<RaportWindow>();
                // Department has three fixed options after the empty choice. Tenant, Directive and
                // Date start with only the empty choice.
                window.m_DepartmentsList = Dropdown(t, "Department", "$577", "$578", "$9304");
                window.m_NpcList = Dropdown(t, "Tenant");
                window.m_ApartmentsList = Dropdown(t, "Apartment", flats);
                window.m_DirectivesList = Dropdown(t, "Directive");
                window.m_DatesList = Dropdown(t, "Date");
                window.m_ItemsList = List("Evidence", t, EvidenceTemplate());
                window.m_NotAvailable = Build.Label(t, "NotAvailable");
                window.m_SendButton = Build.Button(t, "Send", window.Send, "$9307");
                // Cancel and Escape both call Close(false).
                Build.Button(t, "Cancel", () => window.Close(false), "$9308");
                go.AddComponent<CloseableWindow>().OnEscape.AddListener(() => window.Close(false));
                window.m_SelectEffect = DropEffect(go);
            }).GetComponent<RaportWindow>();
        }

        static BlackmailWindow BlackmailTemplate(string[] flats)
        {
            return Build.Template("BlackmailWindow", go =>
            {
                var t = BookRoot(go);
                var window = go.AddComponent<BlackmailWindow>();
                window.m_NpcList = Dropdown(t, "Tenant");
                window.m_ApartmentsList = Dropdown(t, "Apartment", flats);
                window.m_DirectivesList = Dropdown(t, "Directive");
                window.m_DatesList = Dropdown(t, "Date");
                window.m_ItemsList = List("Evidence", t, EvidenceTemplate());
                window.m_ObjectsList = Dropdown(t, "Demand");
                window.m_SendButton = Build.Button(t, "Send", window.Send, "$9307");
                Build.Button(t, "Cancel", () => window.Close(false), "$9308");
                go.AddComponent<CloseableWindow>().OnEscape.AddListener(() => window.Close(false));
                window.m_SelectEffect = DropEffect(go);
                window.m_CheckAction = Build.Asset<NPCCheckBlackmailAction>("Worktable/check_blackmail");
                // Two money items, money_50 then money_100, are loaded from Worktable/ in that
                // order.
                window.m_Money = new[] { "money_50", "money_100" }.Select(m => Build.Asset<InventoryItemMoney>("Worktable/" + m)).ToArray();
            }).GetComponent<BlackmailWindow>();
        }

        /// <summary>Family: the empty choice, single, then the other tenants; job: the empty choice, unemployed, then the jobs.</summary>
        static CharacteristicsWindow CharacteristicTemplate(string[] flats)
        {
            return Build.Template("CharacteristicsWindow", go =>
            {
                var t = BookRoot(go);
                var window = go.AddComponent<CharacteristicsWindow>();
                window.m_Department = Build.Label(t, "Department", "$578");
                window.m_NpcList = Dropdown(t, "Tenant");
                window.m_ApartmentList = Dropdown(t, "Apartment", flats);
                // The ToggleGroup on the form root links Man and Woman so that only one can be on;
                // Man starts on.
                var sex = go.AddComponent<ToggleGroup>();
                window.m_Male = Build.Toggle(t, "Man", true);
                Build.Label(window.m_Male.transform, "Text", "$9309");
                window.m_Female = Build.Toggle(t, "Woman");
                Build.Label(window.m_Female.transform, "Text", "$9310");
                window.m_Male.group = window.m_Female.group = sex;
                window.m_FamilyList = Dropdown(t, "Family", "$9305");
                window.m_JobsList = Dropdown(t, "Job", "$9306");
                window.m_InterestsList = List("Interests", t, InterestTemplate());
                window.m_SendButton = Build.Button(t, "Send", window.Send, "$9307");
                // This form's Close takes no argument, unlike the Close(false) used by the other
                // two forms.
                Build.Button(t, "Cancel", window.Close, "$9308");
                go.AddComponent<CloseableWindow>().OnEscape.AddListener(window.Close);
                window.m_SelectEffect = DropEffect(go);
            }).GetComponent<CharacteristicsWindow>();
        }
    }
}
