using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    // Scene 0: the game's _LoadingScreen on its canvas, which loads the rest of the game.
    static class LoadingScreen
    {
        public static void Build(Scene scene)
        {
            Canvas canvas = Ui.Canvas("LoadingScreen");
            _LoadingScreen loading = canvas.gameObject.AddComponent<_LoadingScreen>();
            loading.canvasAlpha = canvas.gameObject.AddComponent<CanvasGroup>();
            loading.progressBar = Ui.Slider(canvas.transform, "progressBar");
            loading.status = Ui.Text(canvas.transform, "status");
            loading.fadingAnimationSpeed = 2f;
            Ui.Fill(loading);
        }
    }
}
