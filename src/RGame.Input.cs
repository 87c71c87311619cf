using UnityEngine;

namespace Ralvelia
{
	public partial class RGame
	{
		// Unity maps touches to the mouse. Its pixels (origin bottom-left, y up) become game
		// space (origin centre, y down, UnityCamera.WIDTH and HEIGHT either side).
		public void UpdateInput()
		{
			var pixel = Input.mousePosition;
			mouse_pos.x = (pixel.x / Screen.width * 2f - 1f) * UnityCamera.WIDTH;
			mouse_pos.y = (1f - pixel.y / Screen.height * 2f) * UnityCamera.HEIGHT;

			mouse_up = false;
			if(Input.GetMouseButton(0))
			{
				mouse_frames++;
			}
			else
			{
				// The release frame is the first one without the button after holding it.
				if(mouse_frames > 0)
				{
					mouse_up = true;
				}
				mouse_frames = 0;
			}
		}

		public bool InputPressing()
		{
			return mouse_frames > 0;
		}

		// True on the frame the press is released.
		public bool InputPressComplete(InputButtonType button)
		{
			return button == InputButtonType.UI_SELECT && mouse_up;
		}

		public void OptionsAdUpdate()
		{
			MouseSelectUpdate(); // so the selection doesn't reset when mouse leaves a UI
			var screen_center = SCREEN_CENTER;

			menu_timer += FRAMETIME_ACTUAL;

			switch(menu_state)
			{
			case 0: // ads options
				if(menu_timer > 0)
				{
					ui_front.CreateUIElement(screen_center, 4000, UIElementType.OPTIONS_AD_MENU);
					menu_state = 1;
				}
				break;
			case 1: // ads options
				if(InputPressComplete(InputButtonType.UI_SELECT) && menu_selection == BACK_INDEX)
				{
					menu_state = 0;
					menu_timer = -0.5f;
					next_game_state = GameState.GS_OPTIONS;
					ui_front.DestroyAllButType(UIElementType.GAME_TITLE);
					AudioPlaySelect();
				}
				break;
			}

			MenuUpdate();
		}
	}
}
