/*
 * Runs the game from the engine's Start and Update calls. Start builds the audio layer, camera,
 * one clear colour per palette and the four render layers, then creates and initializes RGame and
 * starts GIF recording. Each Update advances the game, starts a pending purchase, moves the camera
 * and fills the four layers in draw order. Buying ultimate mode is a handshake through
 * game.iap_status: the game sets ATTEMPT_TO_BUY, Update starts one purchase, and the callbacks
 * write SUCCEEDED or FAILED back. GIF export stops recording, writes the file, uploads it and
 * records again.
 */
using UnityEngine;
using EasyMobile;

namespace Ralvelia
{
	/// <summary>
	/// The class the engine calls: sets up the game, runs it, draws it every frame.
	/// </summary>
	public class UnityManager : MonoBehaviour
	{
		public RGame game;
		public UnityAudioLayer audio_layer_script;
		public UnityCamera camera_script;
		public SRSettings[] srs;

		// Atlas 0 entries NextTexture and NextTextureUI cycle over (both inclusive).
		public const int TEXTURE_MIN = (int)AtlasIndex0.SOLID;
		public const int TEXTURE_MAX = (int)AtlasIndex0.SOLID;
		public const int TEXTURE_MAX_UI = (int)AtlasIndex0.TITLE;

		public const string PRODUCT_ULTIMATE = "ultimate_mode";
		public bool purchase_pending = false;

		public Recorder recorder;
		public float gif_progress;
		public string gif_path = "";
		public string giphy_url = "";

		public void Start()
		{
			audio_layer_script = new UnityAudioLayer();
			camera_script = new UnityCamera();

			// One clear colour per ColorPalette: the palette's background hue, nearly black.
			srs = new SRSettings[(int)ColorPalette.COUNT];
			srs[(int)ColorPalette.ROYAL] = new SRSettings { clear_color = HSBColor.ConvertToColor(0.6f, 0.97f, 0.09f) };
			srs[(int)ColorPalette.JUICY] = new SRSettings { clear_color = HSBColor.ConvertToColor(0.045f, 0.97f, 0.09f) };
			srs[(int)ColorPalette.CRIMSON] = new SRSettings { clear_color = HSBColor.ConvertToColor(0.005f, 0.95f, 0.08f) };
			srs[(int)ColorPalette.HALCYON] = new SRSettings { clear_color = HSBColor.ConvertToColor(0.1f, 0.94f, 0.08f) };
			srs[(int)ColorPalette.JUNGLE] = new SRSettings { clear_color = HSBColor.ConvertToColor(0.28f, 0.95f, 0.08f) };

			// Created in draw order.
			UnityRenderLayer url_base = new UnityRenderLayer(0, 8000);
			// The second argument is the quad capacity: 16000 for the additive and overlay layers,
			// 8000 for the two base layers.
			UnityRenderLayer url_add = new UnityRenderLayer(0, 16000);
			UnityRenderLayer url_base2 = new UnityRenderLayer(0, 8000);
			UnityRenderLayer url_overlay = new UnityRenderLayer(0, 16000);

			game = new RGame(this);
			game.url_base = url_base;
			game.url_add = url_add;
			game.url_base2 = url_base2;
			game.url_overlay = url_overlay;
			game.InitAtlasUVs();
			game.Initialize();
			// Restore: an ultimate mode bought before comes back through the purchase flow.
			if(InAppPurchasing.IsProductOwned(PRODUCT_ULTIMATE))
				game.iap_status = IAPStatus.SUCCEEDED;

			// Records at half the screen's width and height.
			recorder = new Recorder(Screen.width / 2, Screen.height / 2, 15, 8.0f);
			Gif.StartRecording(recorder);
		}

		public void Update()
		{
			game.Update();

			// iap_status stays ATTEMPT_TO_BUY across frames, so purchase_pending stops a second
			// purchase from starting; either callback clears it.
			if(game.iap_status == IAPStatus.ATTEMPT_TO_BUY && !purchase_pending)
			{
				purchase_pending = true;
				InAppPurchasing.Purchase(PRODUCT_ULTIMATE, PurchaseCompleted, PurchaseFailed);
			}

			camera_script.Update();

			// Each layer is filled between StartDrawing and EndDrawing: background and grid first,
			// additive particles, the front UI, then front particles over everything.
			game.StartDrawing(game.url_base);
			game.DrawBackground();
			game.grid.Draw();
			game.EndDrawing();

			game.StartDrawing(game.url_add);
			game.DrawParticlesAdd();
			game.EndDrawing();

			game.StartDrawing(game.url_base2);
			game.ui_front.Draw();
			game.EndDrawing();

			game.StartDrawing(game.url_overlay);
			game.DrawParticlesFront();
			game.EndDrawing();
		}

		public void PurchaseCompleted(string product)
		{
			purchase_pending = false;
			game.iap_status = IAPStatus.SUCCEEDED;
		}

		public void PurchaseFailed(string product)
		{
			purchase_pending = false;
			game.iap_status = IAPStatus.FAILED;
		}

		/// <summary>
		/// Recorded frames -> GIF in persistentDataPath (gif_progress, gif_path) -> upload
		/// (giphy_url); then recording starts again.
		/// </summary>
		public void ExportRecording()
		{
			AnimatedClip clip = Gif.StopRecording(recorder);
			// Reset so the share menu shows 0% from the start of the export.
			gif_progress = 0;
			string path = System.IO.Path.Combine(Application.persistentDataPath, "recording.gif");
			Gif.ExportGif(clip, path, GifProgress, GifCompleted);
		}

		public void GifProgress(float progress)
		{
			gif_progress = progress;
		}

		public void GifCompleted(string path)
		{
			gif_progress = 1.0f;
			gif_path = path;
			Giphy.Upload(path, UploadCompleted, UploadFailed);
			// Recording resumes as soon as the upload starts, without waiting for its result.
			Gif.StartRecording(recorder);
		}

		public void UploadCompleted(string url)
		{
			// Stays empty until an upload has completed.
			giphy_url = url;
		}

		public void UploadFailed(string message)
		{
			Debug.Log("GIF upload failed: " + message);
		}
	}
}
