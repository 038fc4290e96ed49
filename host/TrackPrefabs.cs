using System;
using System.Collections.Generic;
using InfiniteRunner.Game;
using InfiniteRunner.InfiniteGenerator;
using InfiniteRunner.InfiniteObjects;
using InfiniteRunner.Player;
using UnityEngine;
using static Host.TrackKit;

namespace Host
{
    // The prefabs the scripts instantiate: the in-game player container, the menu model container,
    // each character's in-game and shop model, the boards, the coin groups of the pool, the
    // power-ups and the chase object. Art is blank: empty models with a mesh of the model's size.
    internal static class TrackPrefabs
    {
        public static GameObject PlayerContainer;
        public static GameObject MenuContainer;
        public static Character[] CharacterList;
        public static Board[] BoardList;
        public static readonly Dictionary<CoinPoolType, GameObject> CoinGroups = new Dictionary<CoinPoolType, GameObject>();
        public static GameObject[] PowerUps;
        public static GameObject ChaseObject;
        public static RuntimeAnimatorController ShopAnimator;
        public static RuntimeAnimatorController CheerAnimator;
        public static Material Glass;

        // The rider's forward speed by distance (the StartingDist of the board is added to the
        // distance): 15 at the start, 24 at 5000, 30 from 12000 on.
        static DistanceValueList ForwardSpeeds()
        {
            var list = new DistanceValueList();
            list.values.Add(new DistanceValue(0f, 15f, 5000f, 24f, true));
            list.values.Add(new DistanceValue(5000f, 24f, 12000f, 30f, true));
            list.values.Add(new DistanceValue(12000f, 30f, -1f, 30f, false));
            return list;
        }

        public static void Build()
        {
            Glass = Mat("Glass");

            // The in-game rider's clips: the ride down the start ramp ends in StartAnimationEnd, the
            // rest are plain clips the triggers play.
            var rider = new RuntimeAnimatorController("Rider")
                .AddClip("Start_Trigger", 1.2f, "StartAnimationEnd")
                .AddClip("Straight", 1f, null).AddClip("Pull_TooLow", 1f, null)
                .AddClip("Left_Trigger", 0.3f, null).AddClip("Right_Trigger", 0.3f, null)
                .AddClip("Jump_Trigger", 0.6f, null).AddClip("Land_Trigger", 0.3f, null)
                .AddClip("Duck_Trigger", 0.6f, null).AddClip("Duck_End_Trigger", 0.2f, null)
                .AddClip("Stumble_Trigger", 0.4f, null).AddClip("Grind_Trigger", 0.5f, null)
                .AddClip("Fall_Trigger", 0.6f, null).AddClip("Crash_Trigger", 1f, null)
                .AddClip("Device_Trigger", 0.5f, null).AddClip("SnowGun_Trigger", 0.5f, null);
            // The menu model: GetReady walks to the start and ends in GetReadyAnimationEnd.
            var menu = new RuntimeAnimatorController("MenuRider")
                .AddClip("GetReady", 1.5f, "GetReadyAnimationEnd")
                .AddClip("SelectChar", 1f, null).AddClip("buyChar", 1.5f, null);
            ShopAnimator = new RuntimeAnimatorController("ShopRider").AddClip("SelectChar", 1f, null).AddClip("buyChar", 1.5f, null);
            CheerAnimator = new RuntimeAnimatorController("CheerRider").AddClip("Cheer", 2f, null);

            var chars = (CharName[])Enum.GetValues(typeof(CharName));
            CharacterList = new Character[(int)CharName.MaxValue];
            for (int i = 0; i < CharacterList.Length; i++)
            {
                CharName name = chars[i];
                var c = new Character();
                Set(c, "charName", name);
                Set(c, "characterPrefabIngame", Rider(name + "_Ingame", rider, true));
                Set(c, "characterPrefabShop", Rider(name + "_Shop", menu, false));
                // The ramp voices follow CharName's order.
                Set(c, "characterSoundEffect", SoundEffects.JoeyRampPipe + i);
                CharacterList[i] = c;
            }

            var boardNames = (BoardName[])Enum.GetValues(typeof(BoardName));
            BoardList = new Board[boardNames.Length];
            for (int i = 0; i < BoardList.Length; i++)
            {
                var b = new Board();
                Set(b, "boardName", boardNames[i]);
                Set(b, "prefab", BoardPrefab(boardNames[i].ToString()));
                BoardList[i] = b;
            }

            PlayerContainer = Engine.Prefab("PlayerContainer", BuildPlayer);
            MenuContainer = Engine.Prefab("MenuContainer", root => root.AddComponent<CharManager>());

            foreach (CoinPoolType type in Enum.GetValues(typeof(CoinPoolType)))
            {
                CoinPoolType t = type;
                CoinGroups[t] = Engine.Prefab("Coins_" + t, root => CoinRow(root, t));
            }

            PowerUps = new GameObject[(int)PowerUpTypes.None];
            for (int i = 0; i < PowerUps.Length; i++)
            {
                PowerUpTypes t = (PowerUpTypes)i;
                PowerUps[i] = Engine.Prefab("PowerUp_" + t, root => PowerUp(root, t, 1f));
            }

            ChaseObject = Engine.Prefab("ChaseObject", root => Model("Model", root.transform, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f), "Chaser"));
        }

        // The in-game container: the controller and everything it reads on its own object (kinematic
        // body, capsule, power-ups, character manager), the coin magnets as children on their layers
        // and the grind sparks.
        static void BuildPlayer(GameObject root)
        {
            root.tag = "Player";
            root.layer = Layer("Player");

            Rigidbody body = root.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;

            CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.height = 1.8f;
            capsule.radius = 0.4f;

            root.AddComponent<CharManager>();
            PlayerController pc = root.AddComponent<PlayerController>();
            pc.forwardSpeeds = ForwardSpeeds();

            // The plain magnet takes the coins of the rider's own lane; the power-up's magnet the
            // coins of every lane well ahead.
            GameObject magnet = Node("CoinMagnet", root.transform, Vector3.zero, Layer("CoinMagnet"));
            pc.thisMagnetBoxCollider = Box(magnet, new Vector3(0f, 1f, 0.2f), new Vector3(1.4f, 2.2f, 1.6f), true);
            GameObject extraMagnet = Node("CoinExtraMagnet", root.transform, Vector3.zero, Layer("CoinExtraMagnet"));
            pc.thisExtraMagnetBoxCollider = Box(extraMagnet, new Vector3(0f, 1.5f, 6f), new Vector3(12f, 5f, 16f), true);
            extraMagnet.SetActive(false);

            GameObject sparks = Node("GrindSparkles", root.transform, Vector3.zero);
            pc.grindSparkles = sparks.AddComponent<ParticleSystem>();
            ParticleSystem.EmissionModule emission = pc.grindSparkles.emission;
            emission.enabled = false;
        }

        // A character model: the animator with its clips, the animation-event receiver, the board the
        // rider stands on, the wings of the invincibility power-up and, in game, the snow lines.
        static GameObject Rider(string name, RuntimeAnimatorController controller, bool ingame)
        {
            return Engine.Prefab(name, root =>
            {
                root.AddComponent<Animator>().runtimeAnimatorController = controller;
                root.AddComponent<CharAnimationEvents>();
                CharHelper helper = root.AddComponent<CharHelper>();

                Model("Body", root.transform, new Vector3(0f, 0.15f, 0f), new Vector3(0.6f, 1.6f, 0.4f), name);
                helper.boardObj = Node("Board", root.transform, Vector3.zero);
                Art(helper.boardObj, Vector3.zero, new Vector3(0.3f, 0.05f, 1.5f), "Board");
                // CharHelper finds the wings' renderers when it wakes, so they are on; the power-up
                // switches them.
                helper.wings = Node("Wings", root.transform, new Vector3(0f, 1.2f, -0.2f));
                Model("WingLeft", helper.wings.transform, new Vector3(-0.5f, 0f, 0f), new Vector3(0.8f, 0.6f, 0.05f), "Wings");
                Model("WingRight", helper.wings.transform, new Vector3(0.5f, 0f, 0f), new Vector3(0.8f, 0.6f, 0.05f), "Wings");

                var lines = new List<ParticleSystem>();
                if (ingame)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        GameObject line = Node("Snowline" + i, root.transform, new Vector3(i == 0 ? -0.15f : 0.15f, 0f, -0.7f));
                        ParticleSystem ps = line.AddComponent<ParticleSystem>();
                        ParticleSystem.EmissionModule emission = ps.emission;
                        emission.enabled = false;
                        lines.Add(ps);
                    }
                }
                helper.snowlineParticles = lines.ToArray();
            });
        }

        // A board: its mesh and material (CharHelper copies them onto the rider's board) and the
        // bindings as a child.
        static GameObject BoardPrefab(string name)
        {
            return Engine.Prefab("Board_" + name, root =>
            {
                Art(root, Vector3.zero, new Vector3(0.3f, 0.05f, 1.5f), "Board_" + name);
                Model("Bindings", root.transform, new Vector3(0f, 0.03f, 0f), new Vector3(0.25f, 0.1f, 0.8f), "Bindings");
            });
        }

        // ---- coins -------------------------------------------------------------------------------

        // The coin positions of each pool group (lane-relative; y 1 is the rider's chest), with
        // the chance of a ski pass at the end (0: none).
        static void CoinRow(GameObject root, CoinPoolType type)
        {
            var points = new List<Vector3>();
            float skiPass = 0f;
            switch (type)
            {
                case CoinPoolType.XShort: Line(points, 3); break;
                case CoinPoolType.Small: Line(points, 5); break;
                case CoinPoolType.Medium: Line(points, 8); skiPass = 0.1f; break;
                case CoinPoolType.Large: Line(points, 12); skiPass = 0.15f; break;
                case CoinPoolType.BonusEntry: Line(points, 6); skiPass = 0.5f; break;
                case CoinPoolType.BonusExit: Line(points, 6); skiPass = 0.25f; break;
                case CoinPoolType.ContainerUp: Curve(points, 10, p => Mathf.Min(3f, p * 6f)); break;
                case CoinPoolType.Ramp: Curve(points, 10, p => 3f * p); skiPass = 0.15f; break;
                case CoinPoolType.HalfPipe: Curve(points, 8, p => 3.5f * Mathf.Sin(p * Mathf.PI)); break;
                case CoinPoolType.Jump: Curve(points, 7, p => 2.4f * (1f - (2f * p - 1f) * (2f * p - 1f))); skiPass = 0.1f; break;
                case CoinPoolType.JumpUp: Curve(points, 7, p => 3.4f * Mathf.Sin(p * Mathf.PI * 0.6f)); break;
                case CoinPoolType.Drop: Curve(points, 7, p => 2.5f * (1f - p)); break;
                case CoinPoolType.Left: Side(points, -1f); break;
                case CoinPoolType.Right: Side(points, 1f); break;
            }

            for (int i = 0; i < points.Count; i++)
            {
                Coin(root.transform, "Coin" + i, points[i], CoinType.Primary, false, 1f);
                // The double-coin power-up shows the extra coin beside each coin.
                Coin(root.transform, "CoinExtra" + i, points[i] + new Vector3(0.35f, 0f, 0f), CoinType.Primary, true, 1f);
            }
            if (skiPass > 0f)
            {
                Vector3 last = points[points.Count - 1];
                Coin(root.transform, "SkiPass", last + new Vector3(0f, 0f, 2.5f), CoinType.Secondary, false, skiPass);
            }

            // Pooled groups wait switched off; CoinGroup switches its group on.
            root.SetActive(false);
        }

        static void Line(List<Vector3> points, int count)
        {
            for (int i = 0; i < count; i++) points.Add(new Vector3(0f, 1f, i * 2f));
        }

        static void Curve(List<Vector3> points, int count, Func<float, float> height)
        {
            for (int i = 0; i < count; i++)
            {
                float p = count > 1 ? i / (float)(count - 1) : 0f;
                points.Add(new Vector3(0f, 1f + height(p), i * 2f));
            }
        }

        static void Side(List<Vector3> points, float direction)
        {
            for (int i = 0; i < 7; i++)
            {
                float p = Mathf.Clamp01((i - 1) / 4f);
                points.Add(new Vector3(2f * direction * p, 1f, i * 2f));
            }
        }

        public static CoinObject Coin(Transform parent, string name, Vector3 position, CoinType type, bool extra, float chance)
        {
            GameObject go = Node(name, parent, position);
            Art(go, Vector3.zero, new Vector3(0.7f, 0.7f, 0.1f), type == CoinType.Primary ? "Coin" : "SkiPass");
            BoxCollider box = Box(go, Vector3.zero, new Vector3(0.8f, 0.8f, 0.8f), true);
            CoinObject coin = go.AddComponent<CoinObject>();
            coin.coinType = type;
            coin.appearanceChance = chance;
            Set(coin, "isExtraCoin", extra);
            if (extra)
            {
                // Shown only while the double-coin power-up runs.
                go.GetComponent<MeshRenderer>().enabled = false;
                box.enabled = false;
            }
            return coin;
        }

        // ---- power-ups ---------------------------------------------------------------------------

        // A power-up: the trigger on the object and its model as the first child, which the
        // power-up hides when taken.
        public static PowerUpObject PowerUp(GameObject go, PowerUpTypes type, float chance)
        {
            Box(go, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 1.2f), true);
            Model("Model", go.transform, new Vector3(0f, 0.6f, 0f), new Vector3(0.8f, 0.8f, 0.8f), "PowerUp_" + type);
            PowerUpObject power = go.AddComponent<PowerUpObject>();
            power.powerUpType = type;
            power.appearanceChance = chance;
            return power;
        }
    }
}
