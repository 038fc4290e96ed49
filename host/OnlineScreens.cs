/*
 * Builds the multiplayer lobby and podium screens as State canvases. Each screen is paired with a
 * 3D scene object outside the canvas that holds the models and has its own inactive camera far
 * below the origin: y = -200 for the lobby and -300 for the podium. Lobby and podium components
 * are added by full type name through the two prefixes. Each screen creates three players and
 * hands them over as an array.
 */
using InfiniteRunner.Game.GUI;
using InfiniteRunner.Game.GUI.Lobby;
using InfiniteRunner.Game.GUI.Podium;
using UnityEngine;

namespace Host
{
    // Multiplayer: the lobby (three slots with caption, status and 3D model, the stopwatch) and the podium.
    static partial class MainScene
    {
        /// <summary>
        /// Prefixes for a class name. For example, Lobby + "LobbyModel" names
        /// InfiniteRunner.Game.GUI.Lobby.LobbyModel for Ui.Add.
        /// </summary>
        const string Lobby = "InfiniteRunner.Game.GUI.Lobby.", Podium = "InfiniteRunner.Game.GUI.Podium.";

        static void OnlineScreens(Canvas[] states, Camera main)
        {
            CanvasLogic lobbyCanvas = State<CanvasLogic>(states, GUIState.MultiplayerLobby);
            LobbyManagerUI lobby = lobbyCanvas.gameObject.AddComponent<LobbyManagerUI>();
            GameObject world = Ui.Obj("Lobby3D");
            Component view = Ui.Add(world, Lobby + "Lobby3D");
            Ui.Set(view, "shopCamera", OffCamera("LobbyCamera", new Vector3(0f, -200f, 0f)));
            Ui.Set(lobby, "lobby3D", view);
            var players = new LobbyPlayer[3];
            // Slots are stored by the enum's value, not by loop position, so left, main and right
            // must cast to indices from 0 to 2 to fit the three-slot array. Captions and statuses
            // go under the canvas, and models go under the Lobby3D world.
            foreach (PlayerInLobby slot in new[] { PlayerInLobby.left, PlayerInLobby.main, PlayerInLobby.right })
            {
                LobbyPlayer player = Ui.Add<LobbyPlayer>(lobbyCanvas.transform, slot.ToString());
                Ui.Set(player, "caption", Ui.Fill(Ui.Add(Ui.Obj(slot + " caption", player.transform), Lobby + "LobbyCaption")));
                Ui.Set(player, "model", Ui.Add(Ui.Obj(slot.ToString(), world.transform), Lobby + "LobbyModel"));
                Component status = Ui.Add(Ui.Obj(slot + " status", player.transform), Lobby + "LobbyStatus");
                // The three status texts start inactive, in the order looking, waiting, ready.
                Ui.Set(status, "states", new[] { Ui.Text(status.transform, "looking", "looking for a player...", false).gameObject,
                    Ui.Text(status.transform, "waiting", "waiting", false).gameObject, Ui.Text(status.transform, "ready", "ready", false).gameObject });
                Ui.Set(player, "status", status);
                players[(int)slot] = player;
            }
            Ui.Set(lobby, "players", players);
            Ui.Set(lobby, "btnReady", Ui.Obj("btnReady", lobbyCanvas.transform, false));
            // The Timer is filled before it is wired, and the lobby's countdown is set to 10.
            Ui.Set(lobby, "lobbyTimer", Ui.Fill(Ui.Add<Timer>(lobbyCanvas.transform, "Timer")));
            Ui.Set(lobby, "countdownInSeconds", 10);
            Ui.Click(lobbyCanvas.transform, ClickType.BackFromLobby);

            CanvasLogic podiumCanvas = State<CanvasLogic>(states, GUIState.Podium);
            PodiumManagerUI podium = podiumCanvas.gameObject.AddComponent<PodiumManagerUI>();
            GameObject stand = Ui.Obj("Podium3D");
            view = Ui.Add(stand, Podium + "Podium3D");
            // The podium view is given the main camera as well as its own podium camera.
            Ui.Set(view, "orgnlCamera", main);
            Ui.Set(view, "podiumCamera", OffCamera("PodiumCamera", new Vector3(0f, -300f, 0f)));
            Ui.Set(podium, "podium3D", view);
            var places = new PodiumPlayer[3];
            for (int i = 0; i < places.Length; i++)
            {
                // Places are named Place1 to Place3. Each caption is an inactive object on the
                // podium canvas named after its place, while the model is added to the place
                // object itself.
                places[i] = Ui.Add<PodiumPlayer>(stand.transform, "Place" + (i + 1));
                Ui.Set(places[i], "caption", Ui.Fill(Ui.Add(Ui.Obj(places[i].name + " caption", podiumCanvas.transform, false), Podium + "PodiumCaption")));
                Ui.Set(places[i], "model", Ui.Add(places[i].gameObject, Podium + "PodiumModel"));
            }
            Ui.Set(podium, "players", places);
            Ui.Click(podiumCanvas.transform, ClickType.BackFromPodium);
        }
    }
}
