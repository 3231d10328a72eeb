using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The house, seen from the front (z = 0): two floors of flats with a staircase between them.
    /// Section1/apartment_01 (Ivan Petrov lives there), Section2/apartment_02 (free, a cheap repair
    /// first), Section3/apartment_03 (free, a dear repair), Section0/Lodge (the manager's own room:
    /// worktable, shelf, a box) on the top floor over the stairs, so that from outside a flat its
    /// door's outside waypoint is nearer than its inside one; Anna Sidorova and Pyotr Sokolov wait
    /// on the street (RecentNpcs) for a flat. What the props hold comes from the quests' data. The
    /// player stands on the stairs, with the mailbox, the phone and a wall for a poster; the street
    /// below holds the bus line and the way to work (GlobalWaypoints). Apartment objects are named as
    /// their settings, the name Npc loads and ApartmentLabel looks for. A tenant finds an action's
    /// waypoints by the names its prefab (a Prefabs/ template completed here) holds. World objects
    /// are clicked through their box colliders, front faces first: tenants (z -0.8; the player, on a
    /// layer of his own, is not), objects (z -0.6), a flat's own box (z 0, passed by once the player
    /// may enter), the floors behind.
    /// </summary>
    public static partial class Scenes
    {
        const int IgnoreRaycast = 2, PlayerLayer = 8;
        const float Floor1 = -4, Floor2 = 0.5f, Floor3 = 5, Street = -6.5f;

        static partial void BuildHouse()
        {
            Camera.main.gameObject.AddComponent<DarkZoneRenderer>();
            Engine.CreateAssets(Prefabs);
            var global = Build.Obj("GlobalWaypoints").transform;
            Way("work_wp", global, new Vector3(11, Street, 0));
            BusLine(global);
            IconsLayer();
            ActionsUi();
            var house = Build.Obj("House").transform;
            Staircase(house);
            Build.Add<NPCRespawnController>("NPCRespawnController", s_Managers);

            var flat = Flat(house, "Section1", "apartment_01", -7.5f, Floor1, 1, true);
            Prop(flat, "Wardrobe", -11, "search", "repair", "install_tap");
            Prop(flat, "Bed", -9.5f, "search", "repair", "install_tap");
            Prop(flat, "Table", -5.5f, "search", "repair", "install_tap");
            var tv = Thing("TV", flat.m_Props.transform, new Vector3(-4, Floor1, 0), new Vector3(0.8f, 1, 1.2f));
            Way("tv_wp", tv.transform, new Vector3(-4.8f, Floor1, 0));
            CameraSlot(flat, -9.5f).Preinstall = Build.Asset<InventoryItemSpyDevice>("camera");
            Poster("PosterSpot", flat.transform, new Vector3(-6.5f, Floor1 + 1.6f, 0));
            Tenant("Tenant1", flat.transform.parent, new Vector3(-8, Floor1, 0)).Settler = true;

            flat = Flat(house, "Section2", "apartment_02", 7.5f, Floor1, -1, false);
            Prop(flat, "Wardrobe", 11, "search", "repair", "install_tap");
            Prop(flat, "Bed", 9.5f, "search", "repair", "install_tap");
            Prop(flat, "Table", 5.5f, "search", "repair", "install_tap");
            CameraSlot(flat, 9.5f);
            var recent = Build.Obj("RecentNpcs").transform;
            foreach (var name in new[] { "Tenant2", "Tenant3" })
            {
                var candidate = Tenant(name, recent, new Vector3(-14, Street, 0));
                candidate.GetComponent<NavMeshAgent>().enabled = false;
                candidate.GetComponent<Collider>().enabled = false;
            }

            flat = Flat(house, "Section3", "apartment_03", -7.5f, Floor2, 1, false);
            Prop(flat, "Wardrobe", -11, "search", "repair", "install_tap");
            Prop(flat, "Bed", -9.5f, "search", "repair", "install_tap");

            var lodge = Handler<Apartment>("Lodge", Build.Obj("Section0", house).transform);
            Room(lodge, 0, Floor3);
            lodge.AlwaysRented = lodge.AlwaysOpen = true;
            var worktable = Thing("Worktable", lodge.m_Props.transform, new Vector3(-2, Floor3, 0), new Vector3(1.6f, 1, 1.2f), "open_worktable");
            Way("worktable_wp", worktable.transform, new Vector3(-2, Floor3, 0));
            Prop(lodge, "Shelf", 2.5f, "search", "install_tap");

            var player = Handler<Player>("Player", null);
            player.transform.position = new Vector3(0, Floor1, 0);
            player.tag = "Player";
            player.gameObject.layer = PlayerLayer;
            Body(player.gameObject, new Vector3(0.6f, 1.8f, 1.6f), false);
            player.gameObject.AddComponent<NavMeshAgent>().speed = player.NormalSpeed;
            player.FixedZ = true;
            player.Anchor = Build.Obj("Anchor", player.transform, new Vector3(0, Floor1 + 1, 0)).transform;
            player.Mask = ~(1 << IgnoreRaycast | 1 << Build.UiLayer | 1 << PlayerLayer);
            player.BlockingMask = 1 << Build.UiLayer;
            player.Pause = s_SceneGui.m_PauseButton;
            Way("player_wp", player.transform, new Vector3(-0.8f, Floor1, 0));
            Way("player_wp", player.transform, new Vector3(0.8f, Floor1, 0));
        }

        /// <summary>The prefabs actions name as their waypoints: each holds waypoints of the names the house uses.</summary>
        static int Prefabs()
        {
            var waypoints = new[] { "TV", "tv_wp", "Bed", "bed_wp", "Table", "table_wp", "Door", "door_in", "Player", "player_wp", "Work", "work_wp", "BusStop", "bus_stop", "PosterSpot", "poster_wp" };
            for (int i = 0; i < waypoints.Length; i += 2)
                Way(waypoints[i + 1], Build.Asset<GameObject>("Prefabs/" + waypoints[i]).transform, Vector3.zero);
            return 0;
        }

        static GameObject Way(string name, Transform parent, Vector3 position)
        {
            var go = Build.Obj(name, parent, position);
            go.tag = "WayPoint";
            go.AddComponent<WayPoint>();
            return go;
        }

        /// <summary>A world object standing on the floor at position: a box to click, the player's actions on it.</summary>
        static GameObject Thing(string name, Transform parent, Vector3 position, Vector3 size, params string[] actions)
        {
            var go = Build.Obj(name, parent, position);
            Build.Box(go, size).center = new Vector3(0, size.y / 2, 0);
            if (actions.Length > 0)
                go.AddComponent<ActionsList>().Actions = actions.Select(a => Build.Asset<PlayerAction>("PlayerActions/" + a)).ToArray();
            return go;
        }

        /// <summary>A searchable prop of the flat: settings House/NAME, a waypoint beside it, room for a tap.</summary>
        static SearchableProps Prop(Apartment flat, string name, float x, params string[] actions)
        {
            var position = new Vector3(x, flat.transform.position.y, 0);
            var go = Thing(name, flat.m_Props.transform, position, new Vector3(1.2f, 1.5f, 1.2f), actions);
            go.AddComponent<UniqueId>().UID = flat.name + "/" + name;
            var prop = go.AddComponent<SearchableProps>();
            prop.m_Settings = Build.Asset<PropsSettings>("House/" + name);
            Build.Obj("gui_point", go.transform, position + new Vector3(0, 1.8f, 0));
            Way(name.ToLower() + "_wp", go.transform, position + new Vector3(x < flat.transform.position.x ? 1 : -1, 0, 0));
            var tap = Build.Obj("Tap", go.transform, position).AddComponent<TapDeviceController>();
            Build.Obj("area", tap.transform, position);
            return prop;
        }

        /// <summary>A flat: its box (tag Apartment), dark zone, door with spyhole, label and the signs over it.</summary>
        static Apartment Flat(Transform house, string section, string name, float x, float floor, int side, bool locked)
        {
            var flat = Handler<Apartment>(name, Build.Obj(section, house).transform);
            Room(flat, x, floor);
            var info = Build.Ui("Info", flat.transform);
            info.AddComponent<Canvas>();
            flat.m_RepairStripe = Build.Image(info.transform, "RepairStripe");
            flat.m_RentStripe = Build.Image(info.transform, "RentStripe");
            flat.m_Timer = Build.Image(info.transform, "Timer");
            flat.m_TimerText = Build.Label(flat.m_Timer.transform, "Text");
            flat.m_Blackmail = Build.Ui("Blackmail", info.transform);
            flat.m_Blackmail.AddComponent<UniqueId>().UID = flat.name + "/Blackmail";
            flat.m_Blackmail.AddComponent<SaveLoadGameObject>();
            flat.m_Blackmail.SetActive(false);

            var zone = Build.Obj("DarkZone", flat.transform, flat.transform.position);
            zone.layer = IgnoreRaycast;
            Build.Box(zone, new Vector3(9, 3.5f, 3), true).center = new Vector3(0, 1.75f, 1.7f);
            zone.AddComponent<DarkZoneController>();

            float doorX = x + side * 4.5f;
            var go = Thing("Door", flat.transform, new Vector3(doorX, floor, 0), new Vector3(0.3f, 2.2f, 1.2f), "unlock_door", "knock_door", "peep_door");
            go.tag = "Door";
            go.GetComponent<Collider>().isTrigger = !locked;
            go.AddComponent<NavMeshObstacle>();
            var door = go.AddComponent<Door>();
            door.CloseDelay = 1;
            door.DoorMesh = Build.Obj("Mesh", go.transform, go.transform.position).transform;
            door.DarkZone = zone.AddComponent<DarkZoneGameplay>();
            Way("door_out", go.transform, new Vector3(doorX + side * 0.8f, floor, 0));
            Way("door_in", go.transform, new Vector3(doorX - side * 0.8f, floor, 0));
            door.PeepCone = Build.Obj("PeepCone", go.transform, new Vector3(doorX - side * 3, floor, 0));
            door.PeepCone.tag = "SpyCamera";
            door.PeepCone.layer = IgnoreRaycast;
            Build.Box(door.PeepCone, new Vector3(5, 3, 2), true).center = new Vector3(0, 1.5f, 1.2f);
            door.PeepCone.SetActive(false);

            var label = Thing("Label", flat.transform, new Vector3(doorX + side * 0.8f, floor + 2.6f, 0), new Vector3(0.8f, 0.5f, 1.2f));
            label.AddComponent<ApartmentLabel>().apartment = flat.m_Settings.m_Number;
            label.AddComponent<TextMesh>().text = flat.m_Settings.m_Label;
            return flat;
        }

        /// <summary>What every apartment has: settings, its box, the props group and the out box.</summary>
        static void Room(Apartment flat, float x, float floor)
        {
            flat.transform.position = new Vector3(x, floor, 0);
            flat.tag = "Apartment";
            flat.m_Settings = Build.Asset<ApartmentSettings>("House/" + flat.name);
            Build.Box(flat.gameObject, new Vector3(9, 3.5f, 3.4f), true).center = new Vector3(0, 1.75f, 1.7f);
            flat.m_Props = Build.Obj("Props", flat.transform, flat.transform.position);
            flat.m_OutBox = Prop(flat, "Box", x, "search", "remove_box");
            flat.m_OutBox.transform.SetParent(flat.transform, true);
        }

        static CameraDeviceController CameraSlot(Apartment flat, float x)
        {
            var go = Thing("CameraSlot", flat.transform, new Vector3(x, flat.transform.position.y + 2.8f, 0), new Vector3(0.5f, 0.5f, 1.2f), "install_camera", "uninstall_camera");
            go.AddComponent<UniqueId>().UID = flat.name + "/CameraSlot";
            go.AddComponent<AudioSource>();
            Way("camera_wp", go.transform, new Vector3(x + 1, flat.transform.position.y, 0));
            var camera = go.AddComponent<CameraDeviceController>();
            var view = Build.Obj("Level0", go.transform, flat.transform.position);
            // The camera records: a bubble it shows can be clicked into the dossier (a spyhole only shows them).
            view.tag = "SpyCameraRecord";
            view.layer = IgnoreRaycast;
            Build.Box(view, new Vector3(9, 3.5f, 3), true).center = new Vector3(0, 1.75f, 1.7f);
            view.SetActive(false);
            camera.CameraLevels = new[] { view };
            return camera;
        }

        static void Poster(string name, Transform parent, Vector3 position)
        {
            var go = Thing(name, parent, position, new Vector3(0.8f, 1, 1.2f), "add_poster", "remove_poster");
            go.tag = "Poster";
            go.GetComponent<Collider>().isTrigger = true;
            go.AddComponent<UniqueId>().UID = CommandRunner.PathOf(go);
            go.AddComponent<PosterController>().Content = Build.Obj("Content", go.transform, position);
            Way("poster_wp", go.transform, new Vector3(position.x + 0.8f, position.y < 0 ? Floor1 : Floor2, 0));
        }

        /// <summary>A collider on a body: triggers reach it, the player's clicks find it.</summary>
        static void Body(GameObject go, Vector3 size, bool kinematic)
        {
            Build.Box(go, size, kinematic).center = new Vector3(0, size.y / 2, 0);
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = kinematic;
            body.useGravity = false;
            go.AddComponent<AudioSource>();
            var look = Build.Obj("Body", go.transform, go.transform.position);
            look.AddComponent<Animator>();
            look.AddComponent<SkeletonAnimation>();
            look.AddComponent<AnimationProxy>();
        }

        static Npc Tenant(string name, Transform parent, Vector3 position)
        {
            var npc = Handler<Npc>(name, parent);
            npc.transform.position = position;
            npc.tag = "NPC";
            npc.Data = Build.Asset<NPCData>("Npc/" + name);
            npc.ActionsList = Build.Asset<NPCActionsData>("Npc/TenantActions");
            npc.SpriteMoodGood = Build.Asset<Sprite>("Icons/mood_good");
            npc.SpriteMoodBad = Build.Asset<Sprite>("Icons/mood_bad");
            Body(npc.gameObject, new Vector3(0.8f, 1.8f, 1.6f), true);
            npc.gameObject.AddComponent<NavMeshAgent>().speed = 1.5f;
            npc.gameObject.AddComponent<OutlineSpriteEffect>();
            npc.Anchor = Build.Obj("Anchor", npc.transform, position + new Vector3(0, 2.2f, 0)).transform;
            Way("npc_wp", npc.transform, position + new Vector3(-0.8f, 0, 0));
            Way("npc_wp", npc.transform, position + new Vector3(0.8f, 0, 0));
            return npc;
        }

        /// <summary>The stairs: floors to walk on joined by flights, the mailbox with its window, the phone, a wall for a poster.</summary>
        static void Staircase(Transform house)
        {
            var stairs = Build.Obj("Staircase", house).transform;
            foreach (var floor in new[] { Floor1, Floor2, Floor3, Street })
            {
                var walk = Build.Obj(floor == Street ? "Street" : floor == Floor1 ? "Floor1" : floor == Floor2 ? "Floor2" : "Floor3", stairs, new Vector3(0, floor, 0));
                Build.Box(walk, new Vector3(24, 1, 1)).center = new Vector3(0, 0, 1.5f);
                // A flight of stairs in the middle joins each floor to the one above it.
                if (floor != Floor3)
                {
                    var flight = Build.Obj("Flight", walk.transform).AddComponent<OffMeshLink>();
                    flight.startTransform = walk.transform;
                    flight.endTransform = Build.Obj("Up", flight.transform, new Vector3(0, floor == Street ? Floor1 : floor == Floor1 ? Floor2 : Floor3, 0)).transform;
                }
            }
            var mailbox = Thing("Mailbox", stairs, new Vector3(1.8f, Floor1, 0), new Vector3(0.6f, 1.4f, 1.2f), "open_mailbox");
            Way("mailbox_wp", mailbox.transform, new Vector3(1.1f, Floor1, 0));
            Mailbox(Build.Ui("Canvas", mailbox.transform));

            var go = Thing("Phone", stairs, new Vector3(-1.8f, Floor2 + 1, 0), new Vector3(0.5f, 0.5f, 1.2f), "answer_phone");
            go.AddComponent<UniqueId>().UID = "Phone";
            var phone = go.AddComponent<Npc>();
            phone.NoSaveLoad = true;
            phone.Data = Build.Asset<NPCData>("Npc/Caller");
            phone.ActionsList = Build.Asset<NPCActionsData>("Npc/TenantActions");
            phone.Anchor = Build.Obj("Anchor", phone.transform, phone.transform.position + new Vector3(0, 2, 0)).transform;
            // The bell rings when its state is 1; its controller declares the parameter.
            var bell = Build.Obj("Bell", phone.transform).AddComponent<Animator>();
            var state = new AnimatorControllerParameter { name = "state", type = AnimatorControllerParameterType.Int };
            bell.runtimeAnimatorController = new RuntimeAnimatorController { parameters = new[] { state } };
            bell.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "ring", length = 3 };
            Way("phone_wp", go.transform, new Vector3(-1.1f, Floor2, 0));

            Poster("PosterWall", stairs, new Vector3(1.2f, Floor2 + 1.6f, 0));
        }

        /// <summary>The mail: two pages (the first written on both sides), turned by buttons; Escape closes.</summary>
        static void Mailbox(GameObject canvas)
        {
            canvas.AddComponent<Canvas>();
            var window = Build.Ui("MailboxWindow", canvas.transform).AddComponent<MailboxWindow>();
            window.gameObject.AddComponent<CloseableWindow>();
            var texts = new[] { new[] { "$9170", "$9171" }, new[] { "$9172" } };
            window.m_Pages = new GameObject[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                window.m_Pages[i] = Build.Ui("Page" + (i + 1), window.transform);
                Build.Label(Build.Ui("Face", window.m_Pages[i].transform).transform, "Text", texts[i][0]);
                if (texts[i].Length > 1)
                    Build.Label(Build.Ui("Back", window.m_Pages[i].transform).transform, "Text", texts[i][1]);
            }
            window.m_PreviousButton = Build.Button(window.transform, "Previous", null, "$9173");
            window.m_NextButton = Build.Button(window.transform, "Next", null, "$9174");
            window.m_TurnButton = Build.Button(window.transform, "Turn", null, "$9175");
            window.m_CloseButton = Build.Button(window.transform, "Close", null, "$9176");
            window.gameObject.SetActive(false);
        }

        /// <summary>The street's bus: it drives from Start to the stop, lets arrivals out at Leave, drives on to Finish.</summary>
        static void BusLine(Transform global)
        {
            var line = Build.Add<BusLineController>("BusLine", global);
            line.StartPoint = Way("bus_start", line.transform, new Vector3(-20, Street, 0)).GetComponent<WayPoint>();
            line.StopPoint = Way("bus_stop", line.transform, new Vector3(-6, Street, 0)).GetComponent<WayPoint>();
            line.LeavePoint = Way("bus_leave", line.transform, new Vector3(-4, Street, 0)).GetComponent<WayPoint>();
            line.FinishPoint = Way("bus_finish", line.transform, new Vector3(20, Street, 0)).GetComponent<WayPoint>();
            line.Bus = Build.Obj("Bus", line.transform).transform;
            line.BusAnimation = line.Bus.gameObject.AddComponent<Animator>();
        }

        /// <summary>Icons over the world: each tenant's bubbles (action, conversation, thoughts), clicked through an EventTrigger.</summary>
        static void IconsLayer()
        {
            var layer = Build.Canvas("IconsLayer", s_Gui.transform).gameObject.AddComponent<global::IconsLayer>();
            layer.BorderOffset = new RectOffset();
            layer.Center = Build.Ui("Center", layer.transform).GetComponent<RectTransform>();
            layer.Pointer = Build.Template("Pointer", go =>
            {
                go.AddComponent<Image>();
                Build.Ui("Arrow", go.transform);
            }).GetComponent<Image>();
            var bubbles = Build.Template("Bubbles", go =>
            {
                go.AddComponent<RectTransform>();
                go.layer = Build.UiLayer;
                foreach (var kind in new[] { "action", "conversation", "thoughts" })
                {
                    var part = Build.Ui(kind, go.transform).transform;
                    foreach (var piece in new[] { "frame", "middle", "hard", "icon", "negative" })
                        Build.Image(part, piece);
                    var negative = part.Find("negative").GetComponent<Image>();
                    negative.sprite = Build.Asset<Sprite>("Icons/negative");
                    negative.enabled = false;
                    Build.Ui("effect", part.Find("middle"));
                    Build.Ui("effect", part.Find("hard"));
                    Build.Ui("interactive_effect", part);
                }
            });
            layer.Bubbles = bubbles.AddComponent<BubbleController>();
            layer.Bubbles.FadeTime = 0.3f;
            layer.Bubbles.ShowDelay = 2;
            var entry = new EventTrigger.Entry();
            entry.callback.AddListener(layer.Bubbles.OnClick);
            bubbles.AddComponent<EventTrigger>().triggers.Add(entry);
        }

        /// <summary>The fan of action buttons over a clicked object, on a screen-wide back that blocks the world while shown.</summary>
        static void ActionsUi()
        {
            var ui = Build.Ui("PlayerActionsUI", s_Gui.transform, new Vector2(960, 540), new Vector2(1920, 1080));
            ui.AddComponent<Image>().raycastTarget = false;
            var actions = ui.AddComponent<PlayerActionsUI>();
            actions.MinAngle = 40;
            actions.ActionButton = Build.Template("ActionButton", go =>
            {
                go.AddComponent<RectTransform>();
                go.layer = Build.UiLayer;
                var button = go.AddComponent<Button>();
                button.image = go.AddComponent<Image>();
                go.AddComponent<Outline>();
                go.AddComponent<PointerEnterHandler>();
                Build.Label(go.transform, "Text");
                Build.Image(go.transform, "image");
                Build.Image(go.transform, "mark");
            }).GetComponent<Button>();
        }
    }
}
