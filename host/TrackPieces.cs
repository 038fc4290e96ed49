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
    // One track piece: a platform (PlatformObject, the 90-long box the generator reads, the content
    // as its first child and respawn points) or a scene (SceneObject with its content). Local z runs
    // from -45 to 45; the lanes are at x -2, 0 and 2 (L, C, R), the ground is 12 wide with its top
    // at y 0. Positions given to the helpers are the near end (lowest z) of what they place.
    internal sealed class Piece
    {
        public const float L = -2f, C = 0f, R = 2f;
        public const float Length = 90f, Half = 45f, Width = 12f;

        public readonly GameObject Root;
        public readonly Transform Content;
        public readonly Transform Obstacles;
        readonly List<Vector3> respawn = new List<Vector3>();

        Piece(GameObject root)
        {
            Root = root;
            Content = Node("Content", root.transform, Vector3.zero).transform;
            Obstacles = Node("WorldObstacles", Content, Vector3.zero).transform;
        }

        public static Piece Platform(string name, AppearanceProbability.PlatformDifficulty difficulty)
        {
            var go = new GameObject("Lane_" + name);
            // The generator and the history read the platform's length from this box; the ground
            // the rider stands on is in the content.
            BoxCollider box = Box(go, new Vector3(0f, -0.5f, 0f), new Vector3(Width, 1f, Length), true);
            box.enabled = false;
            go.AddComponent<PlatformObject>();
            go.GetComponent<AppearanceProbability>().platformDifficulty = difficulty;
            return new Piece(go);
        }

        public static Piece Scene(string name)
        {
            var go = new GameObject("World_" + name);
            go.AddComponent<SceneObject>();
            return new Piece(go);
        }

        public PlatformObject Finish()
        {
            PlatformObject platform = Root.GetComponent<PlatformObject>();
            if (platform != null) platform.respawnPoints = respawn.ToArray();
            return platform;
        }

        // ---- ground --------------------------------------------------------------------------------

        // Ground boxes reach a little past their ends, so no seam between two pieces lets the
        // ground ray through.
        public Piece Ground(float z0, float z1, float y = 0f)
        {
            GameObject g = Node("Ground", Content, new Vector3(0f, y, (z0 + z1) / 2f), Layer("Platform"));
            Vector3 size = new Vector3(Width, 1f, z1 - z0 + 0.1f);
            Art(g, new Vector3(0f, -0.5f, 0f), size, "Snow");
            Box(g, new Vector3(0f, -0.5f, 0f), size, false);
            return this;
        }

        public Piece Ground() { return Ground(-Half, Half); }

        // A gap across every lane with a floor far below; falling in ends the run (Pit or River).
        public Piece Gap(float z0, float z1, string tag)
        {
            Ground(-Half, z0);
            Ground(z1, Half);
            Ground(z0, z1, -12f);
            GameObject pit = Node(tag, Obstacles, new Vector3(0f, -12f, (z0 + z1) / 2f), 0, tag);
            Box(pit, new Vector3(0f, 5.85f, 0f), new Vector3(Width, 11.7f, z1 - z0), true);
            Obstacle(pit, GameOverType.Pit, true, true);
            return this;
        }

        // A halfpipe: a mesh-collider ground (the rider cannot jump off it by itself) with kickers in
        // the outer lanes that throw the rider up the wall.
        public Piece Halfpipe(float z0, float z1)
        {
            GameObject pipe = Node("Halfpipe", Content, new Vector3(0f, 0f, (z0 + z1) / 2f), Layer("Platform"), "Halfpipe");
            Art(pipe, new Vector3(0f, -0.5f, 0f), new Vector3(Width, 1f, z1 - z0), "Halfpipe");
            pipe.AddComponent<MeshCollider>();
            for (float z = z0 + 8f; z < z1 - 10f; z += 18f)
            {
                Kicker(L, z, 0f, 2f);
                Kicker(R, z, 0f, 2f);
            }
            return this;
        }

        // ---- obstacles -----------------------------------------------------------------------------

        public Piece Add(Kind kind, float x, float z)
        {
            GameObject go = Node(kind.Name, Obstacles, new Vector3(x, kind.Bottom, z + kind.Size.z / 2f), Layer("Obstacle"), kind.Tag);
            Art(go, new Vector3(0f, kind.Size.y / 2f, 0f), kind.Size, kind.Name);
            Box(go, new Vector3(0f, kind.Size.y / 2f, 0f), kind.Size, true);
            if (kind.Tag == "Car")
            {
                // Headlights that blink while the rider is ahead of the car in its lane.
                var lights = new List<MeshRenderer>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject light = Model("Light" + i, go.transform, new Vector3(i == 0 ? -0.6f : 0.6f, 0.6f, -kind.Size.z / 2f), new Vector3(0.3f, 0.2f, 0.05f), "CarLight");
                    lights.Add(light.GetComponent<MeshRenderer>());
                }
                Set(go.AddComponent<CarLights>(), "thisCarLightRenderers", lights);
            }
            if (kind.Speed == 0f)
            {
                Obstacle(go, kind.Over, kind.Full, false);
            }
            else
            {
                MovingObstacleObject moving = go.AddComponent<MovingObstacleObject>();
                Set(moving, "isFullCollision", kind.Full);
                moving.gameOverType = kind.Over;
                moving.forwardSpeedInitial = -kind.Speed;
                moving.startMoveSquaredDistance = kind.Range * kind.Range;
                if (kind.Sound)
                {
                    go.AddComponent<AudioSource>();
                    Sound3D sound = go.AddComponent<Sound3D>();
                    sound.clip = AudioClip.Create(kind.Name, 44100 * 3, 1, 44100, false);
                    moving.playSound3D = true;
                }
            }
            return this;
        }

        static ObstacleObject Obstacle(GameObject go, GameOverType over, bool full, bool skipTop)
        {
            ObstacleObject obstacle = go.AddComponent<ObstacleObject>();
            Set(obstacle, "isFullCollision", full);
            Set(obstacle, "skipTopCollision", skipTop);
            obstacle.gameOverType = over;
            return obstacle;
        }

        // A ramp up to a height (a tilted plank on the ground layer, tagged Ramp), optionally with a
        // kicker at its top.
        public Piece Ramp(float x, float z0, float length, float height, float jumpStrength)
        {
            float slope = Mathf.Sqrt(length * length + height * height);
            float angle = (float)(Math.Atan2(height, length) * 180.0 / Math.PI);
            GameObject ramp = Node("Ramp", Content, Vector3.zero, Layer("Platform"), "Ramp");
            ramp.transform.localRotation = Quaternion.Euler(-angle, 0f, 0f);
            // The top face runs from (z0, 0) to (z0 + length, height).
            Vector3 topMiddle = new Vector3(x, height / 2f, z0 + length / 2f);
            ramp.transform.localPosition = topMiddle - ramp.transform.localRotation * new Vector3(0f, 0.25f, 0f);
            Art(ramp, Vector3.zero, new Vector3(1.8f, 0.5f, slope), "Ramp");
            Box(ramp, Vector3.zero, new Vector3(1.8f, 0.5f, slope), false);
            if (jumpStrength > 0f)
            {
                Kicker(x, z0 + length - 1.2f, height, jumpStrength);
            }
            return this;
        }

        // A jump trigger across a lane: a rider on the ground there is thrown up with this strength.
        public Piece Kicker(float x, float z, float startY, float strength)
        {
            GameObject go = Node("JumpTrigger", Content, new Vector3(x, startY, z + 0.5f));
            Box(go, new Vector3(0f, 1f, 0f), new Vector3(1.8f, 2f, 1f), true);
            JumpTrigger jump = go.AddComponent<JumpTrigger>();
            jump.jumpStartY = startY;
            jump.jumpStrength = strength;
            return this;
        }

        // An extra outer lane on one side (x 4): the ExtraLane box filling it lets a rider in the
        // outer lane swerve into it (the sideways ray from inside the box finds nothing, so no
        // further); a pole closes the lane at its end.
        public Piece ExtraLane(float side, float z0, float z1)
        {
            float x = side < 0f ? -1f : 1f;
            GameObject wall = Node("ExtraLane", Content, new Vector3(4f * x, 0f, (z0 + z1) / 2f), Layer("ExtraLane"));
            Box(wall, new Vector3(0f, 1.5f, 0f), new Vector3(2f, 3f, z1 - z0), false);
            return Add(Kind.Pole, 4f * x, z1 + 1f);
        }

        // ---- coins, power-ups, tutorial ------------------------------------------------------------

        public Piece Coins(CoinPoolType type, float x, float z, float y = 0f, float chance = 1f)
        {
            GameObject go = Node("CoinGroup_" + type, Content, new Vector3(x, y, z));
            CoinGroup group = go.AddComponent<CoinGroup>();
            Set(group, "coinType", type);
            group.appearanceChance = chance;
            return this;
        }

        public Piece PowerUp(PowerUpTypes type, float x, float z, float chance, float y = 0f)
        {
            TrackPrefabs.PowerUp(Node("PowerUp_" + type, Content, new Vector3(x, y, z)), type, chance);
            return this;
        }

        public Piece Tutorial(TutorialType type, float z)
        {
            GameObject go = Node("Tutorial_" + type, Content, new Vector3(0f, 0f, z));
            Box(go, new Vector3(0f, 1.5f, 0f), new Vector3(Width, 3f, 1f), true);
            go.AddComponent<TutorialTrigger>().tutorialType = type;
            return this;
        }

        public Piece Respawn(float x, params float[] zs)
        {
            foreach (float z in zs) respawn.Add(new Vector3(x, 0f, z));
            return this;
        }

        // ---- scenery -------------------------------------------------------------------------------

        public Piece SnowFall(bool stop, float z)
        {
            GameObject go = Node(stop ? "SnowFallStop" : "SnowFallStart", Content, new Vector3(0f, 0f, z));
            Box(go, new Vector3(0f, 2f, 0f), new Vector3(Width, 4f, 1f), true);
            go.AddComponent<SnowFallTrigger>().isStart = stop;
            return this;
        }

        public Piece Prop(string name, float x, float z, Vector3 size)
        {
            GameObject prop = Model(name, Content, new Vector3(x, 0f, z), size, name);
            // Trees are turned and sized at random; the mountain ring turns slowly during the run.
            if (name == "Tree" || name == "Pine") prop.AddComponent<TreeTransform>();
            if (name == "Mountains") prop.AddComponent<MountainRingRotation>().yAngleSpeed = 0.5f;
            return this;
        }
    }

    // An obstacle kind: what the code tells apart (tag, crash type, full hit or stumble, moving) and
    // the box it fills, from its bottom.
    internal struct Kind
    {
        public string Name, Tag;
        public Vector3 Size;
        public float Bottom;
        public GameOverType Over;
        public bool Full;
        public float Speed, Range;
        public bool Sound;

        static Kind K(string name, string tag, float w, float h, float d, GameOverType over, bool full = true, float bottom = 0f)
        {
            return new Kind { Name = name, Tag = tag, Size = new Vector3(w, h, d), Over = over, Full = full, Bottom = bottom };
        }

        Kind Moving(float speed, float range, bool sound)
        {
            Kind k = this;
            k.Speed = speed;
            k.Range = range;
            k.Sound = sound;
            return k;
        }

        // Wood (no tag: the wood crash sound) can be jumped over, ducked under or not passed.
        public static readonly Kind Fence = K("Fence", "Untagged", 1.8f, 1.1f, 0.4f, GameOverType.WallFlat);
        public static readonly Kind WideFence = K("WideFence", "Untagged", 6f, 1.1f, 0.4f, GameOverType.WallFlat);
        public static readonly Kind Arch = K("Arch", "Untagged", 1.8f, 1.5f, 0.6f, GameOverType.WallFlat, true, 1.1f);
        public static readonly Kind WideArch = K("WideArch", "Untagged", 6f, 1.5f, 0.6f, GameOverType.WallFlat, true, 1.1f);
        // A footbridge over a lane, long enough that a rider ducking under it can rise into it from
        // below (jumping or getting up there).
        public static readonly Kind Bridge = K("Bridge", "Untagged", 1.8f, 1.5f, 4f, GameOverType.WallFlat, true, 1.1f);
        public static readonly Kind Pole = K("Pole", "Untagged", 1.2f, 4f, 0.5f, GameOverType.WallRound);
        // A low box: hitting it only makes the rider stumble, then step onto it.
        public static readonly Kind ElectricBox = K("ElectricBox", "ElectricBox", 1.2f, 0.45f, 1.2f, GameOverType.WallFlat, false);
        // Tops the rider can land on and ride (a log's tag holds "Grind": it is ridden as a rail).
        public static readonly Kind Log = K("Log", "Tree_Grind", 1.8f, 0.9f, 3f, GameOverType.WallRound);
        public static readonly Kind Car = K("Car", "Car", 1.7f, 1.3f, 3.6f, GameOverType.WallFlat);
        public static readonly Kind Gondola = K("Gondola", "Gondola", 1.8f, 1.4f, 3f, GameOverType.WallFlat);
        public static readonly Kind Lorry = K("Lorry", "Lorry", 1.8f, 1.8f, 7f, GameOverType.WallFlat);
        public static readonly Kind Bus = K("Bus", "Bus", 1.8f, 3f, 24f, GameOverType.WallFlat);
        public static readonly Kind Rail = K("Rail", "Grind", 0.3f, 0.8f, 24f, GameOverType.WallRound);
        public static readonly Kind RailNoSnow = K("RailNoSnow", "GrindNoSnow", 0.3f, 0.8f, 20f, GameOverType.WallRound);
        // Coming at the rider once it is in range.
        public static readonly Kind MovingCar = K("MovingCar", "Car", 1.7f, 1.3f, 3.6f, GameOverType.Moving).Moving(9f, 55f, false);
        public static readonly Kind SnowGroomer = K("SnowGroomer", "SnowGroomer", 1.9f, 2.2f, 4.5f, GameOverType.Moving).Moving(5f, 50f, true);
    }

    // The pieces of the build: the lanes (platforms the generator draws from), the worlds (scenes
    // placed with them), the startup and tutorial tracks and the multiplayer finish.
    internal static class TrackPieces
    {
        const AppearanceProbability.PlatformDifficulty Low = AppearanceProbability.PlatformDifficulty.Low;
        const AppearanceProbability.PlatformDifficulty Medium = AppearanceProbability.PlatformDifficulty.Medium;
        const AppearanceProbability.PlatformDifficulty Hard = AppearanceProbability.PlatformDifficulty.Hard;
        const float L = Piece.L, C = Piece.C, R = Piece.R;

        // The lane pieces. Each has a lane to respawn in at its start and, where it is clear, in its
        // middle.
        public static readonly Func<PlatformObject>[] Lanes =
        {
            () => Piece.Platform("Meadow", Low).Ground()
                .Coins(CoinPoolType.Large, C, -30f).Coins(CoinPoolType.Medium, L, 5f).Coins(CoinPoolType.Small, R, 20f)
                .PowerUp(PowerUpTypes.CoinMagnet, R, 0f, 0.3f).Respawn(C, -42f, 0f).Finish(),
            () => Piece.Platform("Fences", Low).Ground()
                .Add(Kind.Fence, C, -10f).Add(Kind.Fence, L, 15f).Add(Kind.Fence, C, 30f)
                .Coins(CoinPoolType.Jump, C, -16f).Coins(CoinPoolType.Medium, R, -25f).Coins(CoinPoolType.Jump, L, 9f)
                .Respawn(R, -42f, 0f).Finish(),
            () => Piece.Platform("Arches", Low).Ground()
                .Add(Kind.Arch, C, -5f).Add(Kind.Arch, R, 20f).Add(Kind.Fence, L, 25f).Add(Kind.Bridge, L, -10f)
                .Coins(CoinPoolType.XShort, C, -8f).Coins(CoinPoolType.Small, R, 14f).Coins(CoinPoolType.Medium, L, -30f)
                .Respawn(L, -42f, 0f).Finish(),
            () => Piece.Platform("Cars", Medium).Ground()
                .Add(Kind.Car, C, -15f).Add(Kind.Car, L, 10f).Add(Kind.Car, C, 28f)
                .Coins(CoinPoolType.Jump, C, -22f).Coins(CoinPoolType.Small, C, -14f, 1.3f).Coins(CoinPoolType.Large, R, -20f)
                .Respawn(R, -42f, 0f).Finish(),
            () => Piece.Platform("BusRamp", Medium).Ground()
                .Ramp(C, -36f, 12f, 3f, 1.2f).Add(Kind.Bus, C, -24f).Add(Kind.Bus, R, 12f).Add(Kind.Fence, L, 25f)
                .Coins(CoinPoolType.Ramp, C, -40f).Coins(CoinPoolType.Large, C, -16f, 3f).Coins(CoinPoolType.Medium, L, -10f)
                .Respawn(L, -42f, 0f).Finish(),
            () => Piece.Platform("Lorries", Medium).Ground()
                .Add(Kind.Lorry, L, -20f).Add(Kind.Log, C, -5f).Add(Kind.Log, R, 20f).Add(Kind.Lorry, C, 25f)
                .Coins(CoinPoolType.JumpUp, L, -28f).Coins(CoinPoolType.Small, L, -18f, 1.8f).Coins(CoinPoolType.Jump, C, -12f)
                .Coins(CoinPoolType.Medium, R, -35f).Respawn(R, -42f, 0f).Finish(),
            () => Piece.Platform("Rails", Medium).Ground()
                .Kicker(C, -32f, 0f, 1.2f).Add(Kind.Rail, C, -24f).Add(Kind.RailNoSnow, L, 8f)
                .Coins(CoinPoolType.Large, C, -22f, 0.8f).Coins(CoinPoolType.Medium, L, 10f, 0.8f).Coins(CoinPoolType.Large, R, -30f)
                .PowerUp(PowerUpTypes.ScoreMultiplier, R, 10f, 0.4f).Respawn(R, -42f, 0f).Finish(),
            () => Piece.Platform("Halfpipe", Medium).Ground(-45f, -30f).Halfpipe(-30f, 30f).Ground(30f, 45f)
                .Coins(CoinPoolType.HalfPipe, L, -22f).Coins(CoinPoolType.HalfPipe, R, -4f).Coins(CoinPoolType.Large, C, 0f)
                .Respawn(C, -42f, 0f).Finish(),
            () => Piece.Platform("Kicker", Low).Ground()
                .Ramp(R, -14f, 8f, 1.2f, 2f).Add(Kind.Fence, C, 20f).Add(Kind.ElectricBox, L, 30f)
                .Coins(CoinPoolType.Ramp, R, -14f).Coins(CoinPoolType.Jump, R, -5f, 1.2f).Coins(CoinPoolType.Right, C, 0f)
                .Respawn(L, -42f, 0f).Finish(),
            () => Piece.Platform("Pit", Hard).Gap(-3f, 3f, "Pit")
                .Coins(CoinPoolType.Jump, C, -7f).Coins(CoinPoolType.Jump, L, -7f).Coins(CoinPoolType.Small, R, 15f)
                .Respawn(C, -42f).Respawn(C, 20f).Finish(),
            () => Piece.Platform("River", Hard).Gap(10f, 17f, "River")
                .Add(Kind.Fence, L, -20f).Coins(CoinPoolType.Jump, C, 7f).Coins(CoinPoolType.Medium, R, -30f)
                .PowerUp(PowerUpTypes.Invincibility, C, -20f, 0.35f).Respawn(C, -42f).Respawn(C, 25f).Finish(),
            () => Piece.Platform("SnowGroomer", Hard).Ground()
                .Add(Kind.SnowGroomer, C, 25f).Add(Kind.Car, R, -10f).Add(Kind.Fence, L, 30f)
                .Coins(CoinPoolType.Large, C, -35f).Coins(CoinPoolType.Left, C, -5f).Coins(CoinPoolType.ContainerUp, R, -17f)
                .Respawn(L, -42f, 0f).Finish(),
            () => Piece.Platform("Traffic", Hard).Ground()
                .Add(Kind.MovingCar, L, 30f).Add(Kind.MovingCar, R, 10f).Add(Kind.Pole, C, 38f)
                .Coins(CoinPoolType.Large, C, -40f).Coins(CoinPoolType.Medium, C, -10f).Coins(CoinPoolType.Left, C, 14f)
                .Respawn(C, -42f).Finish(),
            () => Piece.Platform("ExtraLane", Low).Ground().ExtraLane(-1f, -40f, 40f).ExtraLane(1f, -40f, 40f)
                .Add(Kind.Fence, C, 0f).Add(Kind.Fence, L, 0f).Add(Kind.Pole, R, 20f)
                .Coins(CoinPoolType.Large, -4f, -30f).Coins(CoinPoolType.Large, 4f, -10f).Coins(CoinPoolType.BonusEntry, C, -40f)
                .Respawn(R, -42f, 0f).Finish(),
            () => Piece.Platform("Poles", Medium).Ground()
                .Add(Kind.Pole, C, -20f).Add(Kind.Pole, L, 0f).Add(Kind.Pole, R, 20f).Add(Kind.ElectricBox, L, -30f)
                .Coins(CoinPoolType.Left, C, -32f).Coins(CoinPoolType.Right, L, -12f).Coins(CoinPoolType.BonusExit, C, 10f)
                .Respawn(R, -42f).Respawn(C, 0f).Finish(),
            () => Piece.Platform("Gondolas", Medium).Ground()
                .Add(Kind.Gondola, C, -10f).Add(Kind.Gondola, R, 15f).Add(Kind.Gondola, C, 30f)
                .Coins(CoinPoolType.Jump, C, -17f).Coins(CoinPoolType.Drop, C, -8f, 1.4f).Coins(CoinPoolType.Large, L, -25f)
                .Respawn(L, -42f, 0f).Finish(),
            () => Piece.Platform("PowerUps", Low).Ground()
                .PowerUp(PowerUpTypes.DoubleCoin, C, -25f, 0.6f).PowerUp(PowerUpTypes.ScoreMultiplier, L, 0f, 0.6f)
                .PowerUp(PowerUpTypes.Invincibility, R, 0f, 0.6f).PowerUp(PowerUpTypes.CoinMagnet, C, 25f, 0.6f)
                .Coins(CoinPoolType.Large, L, -35f).Coins(CoinPoolType.Large, R, -30f).Coins(CoinPoolType.Medium, C, 5f)
                .Respawn(C, -42f, 0f).Finish(),
        };

        // The world pieces: scenery either side of the track.
        public static readonly Func<SceneObject>[] Worlds =
        {
            () => World("Forest", "Tree", "Tree"),
            () => World("Pines", "Pine", "Tree"),
            () => World("Village", "House", "Tree"),
            () => World("Lift", "LiftPylon", "Pine"),
            () => World("Canyon", "Rock", "Rock"),
            () => World("Funpark", "Flag", "Banner"),
            () => World("Cave", "Rock", "Icicle"),
            () => World("Chalets", "House", "Pine"),
            () => World("Woods", "Tree", "Pine"),
            () => World("Slope", "Pine", "Flag"),
        };

        static SceneObject World(string name, string left, string right)
        {
            Piece p = Piece.Scene(name);
            for (float z = -40f; z < 45f; z += 16f)
            {
                p.Prop(left, -10f, z, new Vector3(3f, 6f, 3f)).Prop(right, 10f, z + 8f, new Vector3(3f, 6f, 3f));
            }
            p.Prop("Mountains", 0f, 40f, new Vector3(80f, 30f, 5f));
            if (name == "Cave")
            {
                // No snow falls in the cave: it stops at the entrance and starts again at the exit.
                p.SnowFall(true, -44f).SnowFall(false, 43f);
            }
            return p.Root.GetComponent<SceneObject>();
        }

        // ---- startup, tutorial, finish ---------------------------------------------------------------

        // The run's first stretch: two easy platforms and their worlds, the player starting at z 0.
        public static GameObject Startup()
        {
            return Persistence("StartupObjects", new Func<PlatformObject>[]
            {
                () => Piece.Platform("Start", Low).Ground().Prop("StartRamp", C, -14f, new Vector3(6f, 9f, 12f))
                    .Coins(CoinPoolType.Medium, C, 12f).Coins(CoinPoolType.Small, L, 30f).Respawn(C, -20f, 10f).Finish(),
                () => Piece.Platform("Start2", Low).Ground()
                    .Add(Kind.Fence, R, 0f).Coins(CoinPoolType.Large, C, -30f).Coins(CoinPoolType.Jump, R, -6f)
                    .Respawn(C, -42f, 0f).Finish(),
            });
        }

        // The first run's track: each trigger stops the run until the asked swipe, just before what
        // the swipe gets past; then "good luck" ends the tutorial.
        public static GameObject Tutorial()
        {
            return Persistence("TutorialObjects", new Func<PlatformObject>[]
            {
                () => Piece.Platform("TutorialJumpSlide", Low).Ground().Prop("StartRamp", C, -14f, new Vector3(6f, 9f, 12f))
                    .Tutorial(TutorialType.Jump, 12f).Add(Kind.WideFence, C, 19f)
                    .Tutorial(TutorialType.Slide, 32f).Add(Kind.WideArch, C, 37f)
                    .Coins(CoinPoolType.Jump, C, 13f).Respawn(C, -20f, 27f).Finish(),
                () => Piece.Platform("TutorialLeftRight", Low).Ground()
                    .Tutorial(TutorialType.Left, -35f).Add(Kind.Pole, C, -27f).Add(Kind.Pole, R, -27f)
                    .Coins(CoinPoolType.Medium, L, -24f)
                    .Tutorial(TutorialType.Right, 0f).Add(Kind.Pole, L, 8f)
                    .Coins(CoinPoolType.Medium, C, 12f).Respawn(L, -42f).Respawn(C, 15f).Finish(),
                () => Piece.Platform("TutorialGoodLuck", Low).Ground()
                    .Tutorial(TutorialType.GoodLuck, -30f).Coins(CoinPoolType.Large, C, -20f).Coins(CoinPoolType.Large, L, 0f)
                    .Respawn(C, -42f, 0f).Finish(),
            });
        }

        // A startup prefab: its "Platforms" and "Scenes" each hold the newest piece, the older ones
        // hanging below it; the first piece is centred on the player's start.
        static GameObject Persistence(string name, Func<PlatformObject>[] platforms)
        {
            return Engine.Prefab(name, root =>
            {
                InfiniteObjectPersistence persistence = root.AddComponent<InfiniteObjectPersistence>();
                Transform platformRoot = Node("Platforms", root.transform, Vector3.zero).transform;
                Transform sceneRoot = Node("Scenes", root.transform, Vector3.zero).transform;

                PlatformObject topPlatform = null;
                SceneObject topScene = null;
                for (int i = 0; i < platforms.Length; i++)
                {
                    PlatformObject platform = platforms[i]();
                    platform.transform.position = new Vector3(0f, 0f, i * Piece.Length);
                    SceneObject scene = Worlds[i % Worlds.Length]();
                    scene.transform.position = new Vector3(0f, 0f, i * Piece.Length);
                    if (topPlatform != null) topPlatform.transform.SetParent(platform.transform, true);
                    if (topScene != null) topScene.transform.SetParent(scene.transform, true);
                    topPlatform = platform;
                    topScene = scene;
                }
                topPlatform.transform.SetParent(platformRoot, true);
                topScene.transform.SetParent(sceneRoot, true);
                persistence.topPlatform = topPlatform;
                persistence.topScene = topScene;
                persistence.previousSection = 0;
            });
        }

        // The multiplayer race's last platform: the finish line across the track with ski passes.
        public static PlatformObject FinishLine()
        {
            Piece p = Piece.Platform("Finish", Low).Ground().Respawn(C, -42f);
            GameObject line = Node("FinishLine", p.Content, new Vector3(0f, 0f, 0f));
            Box(line, new Vector3(0f, 2f, 0f), new Vector3(Piece.Width, 4f, 1f), true);
            Model("Banner", line.transform, new Vector3(0f, 4f, 0f), new Vector3(Piece.Width, 1f, 0.2f), "FinishBanner");
            var skipasses = new GameObject[3];
            for (int i = 0; i < skipasses.Length; i++)
            {
                skipasses[i] = Model("SkiPass" + i, line.transform, new Vector3((i - 1) * 2f, 1f, 5f), new Vector3(0.7f, 0.7f, 0.1f), "SkiPass");
            }
            Set(line.AddComponent<global::FinishLine>(), "skipasses", skipasses);
            // Only placed at the end of a race, never drawn.
            p.Root.GetComponent<AppearanceRules>().minDistance = float.MaxValue;
            return p.Finish();
        }
    }
}
