/*
 * Dims the screen with a tutorial overlay that has see-through rounded holes over chosen areas,
 * and passes presses inside those holes to the UI underneath. Show destroys any existing panels,
 * makes a fresh one from the Resources prefab under the UINavigationController, and resets it to a
 * plain dark fill. Each SetHighlight call cuts one hole into a texture that all panels share
 * through static fields, so the next Show repaints those holes dark before the lists are emptied.
 * OnPointerDown tests the press against the recorded holes and either raises OnClickOther or
 * forwards the click to the first button that a raycast hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace BrataRen.CityMerge.Tutorial
{
	public class TutorialPanel : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
	{
		public delegate void ClickHandler();

		public RectTransform rectTransform;
		public RectTransform animationTransform;
		public RectTransform popupTransform;
		public RectTransform arrowTransform;
		public Sprite        roundedSprite;
		public Sprite        filledSprite;
		public Image         image;
		public Text          text;
		public Button        nextButton;
		public Text          nextButtonText;
		public GameObject    AimShootPopUp;
		public Image         generatedImage;

		/// <summary>
		/// OnClickHighlight fires just before a forwarded button click, OnClickOther fires for
		/// presses outside every hole, OnFingerDown fires after any press inside a hole, and
		/// OnButtonClick fires from ButtonClick.
		/// </summary>
		public event ClickHandler OnClickHighlight;
		public event ClickHandler OnButtonClick;
		public event ClickHandler OnClickOther;
		public event ClickHandler OnFingerDown;

		/// <summary>
		/// Created once, at the size the panel rect has at that moment, and reused by every later
		/// panel.
		/// </summary>
		private static Sprite highlightSprite;

		/// <summary>
		/// When true, a press outside every hole is handled like one inside: it is forwarded to the
		/// raycast button instead of raising OnClickOther.
		/// </summary>
		public bool ignoreWeirdLoop = false;

		/// <summary>
		/// Static so that a new panel, whose instance lists start empty, can still find and repaint
		/// the holes the previous panel left in the shared texture.
		/// </summary>
		private static List<Rect> highlightRect = new List<Rect>();

		/// <summary>
		/// Holes in texture pixel space, counted from the bottom-left corner; IsHighlighted reads
		/// them.
		/// </summary>
		private List<Rect> highlightRectLocal = new List<Rect>();
		/// <summary>
		/// The same holes shifted by the rect's lower-left offset into local rect space, which is
		/// the space of the converted press point; e.g. a 1080x1920 centre-pivot rect has x = -540,
		/// y = -960, so a hole at (100, 200) is stored at (-440, -760).
		/// </summary>
		private List<Rect> highlightRectWorld = new List<Rect>();

		public static TutorialPanel Show(bool raycast)
		{
			// Only one panel is kept at a time, so every old one is destroyed before the new one
			// is created.
			var oldPanels = FindObjectsOfType<TutorialPanel>();
			foreach (var panel in oldPanels)
			{
				panel.Destroy();
			}

			var panelClone = Instantiate(Resources.Load<GameObject>("Prefabs/TutorialPanel"));
			// With a zero sizeDelta, the rect spans exactly its anchors inside the navigation
			// controller's transform.
			panelClone.transform.SetParent(FindObjectOfType<UINavigationController>().transform);
			panelClone.transform.localScale               = Vector3.one;
			panelClone.transform.localPosition            = Vector3.zero;
			panelClone.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			panelClone.GetComponent<RectTransform>().sizeDelta        = Vector2.zero;
			var newPanel = panelClone.GetComponent<TutorialPanel>();

			// Starts as the filled sprite at 40% black. SetPixels later swaps in the holed texture
			// and sets the tint to opaque black, because that texture carries the alpha itself.
			newPanel.image.sprite = newPanel.filledSprite;
			newPanel.image.color  = new Color(0, 0, 0, 0.4f);

			// On the very first Show the static list is empty, so the shared sprite, which does
			// not exist yet, is never touched.
			newPanel.SetButtonState(false);
			newPanel.ClearHighlights();
			// The caller's flag goes straight to raycastTarget, which decides whether the
			// generated image catches pointer raycasts.
			newPanel.generatedImage.raycastTarget = raycast;

			return newPanel;
		}

		public void SetAnimationActive(bool isActive)
		{
			animationTransform.gameObject.SetActive(isActive);
		}

		public void SetAnimationPosition(Vector2 position)
		{
			animationTransform.anchoredPosition = position;
		}

		public void SetArrowActive(bool isActive)
		{
			arrowTransform.gameObject.SetActive(isActive);
		}

		public void SetArrowPosition(Vector2 position, float rotation)
		{
			arrowTransform.anchoredPosition = position;
			arrowTransform.eulerAngles      = new Vector3(0, 0, rotation);
		}

		public void SetPopupPosition(Vector2 position)
		{
			popupTransform.anchoredPosition = position;
		}

		public void SetText(string text)
		{
			this.text.text = text;
		}

		public void SetAimShootPopUpActive(bool isActive)
		{
			// The aim-shoot popup and the normal popup exclude each other: turning one on hides
			// the other.
			AimShootPopUp.SetActive(isActive);
			popupTransform.gameObject.SetActive(!isActive);
		}

		public void SetAnimationTrigger(string trigger)
		{
			// Requires an Animator on the animation transform.
			animationTransform.GetComponent<Animator>().SetTrigger(trigger);
		}

		public void SetHighlight(Rect rect)
		{
			// Sizes are cut to whole pixels and are used only when the shared sprite is first
			// built.
			var width  = (int) rectTransform.rect.width;
			var height = (int) rectTransform.rect.height;
			if (highlightSprite == null)
			{
				var spriteRect = new Rect(0, 0, width, height);
				var pivot = new Vector2(0.5f, 0.5f);
				// Alpha8 keeps only alpha, so the visible colour comes from the Image tint.
				var tex   = new Texture2D(width, height, TextureFormat.Alpha8, false, true);
				highlightSprite = Sprite.Create(tex, spriteRect, pivot, 100f, 0, SpriteMeshType.FullRect, Vector4.zero);

				var numPixels = width * height;

				var pixelColors = new Color[numPixels];
				var color       = new Color(0, 0, 0, 0.4f);

				// Every pixel gets 40% alpha, the same dim level Show gives the filled sprite, so
				// swapping sprites keeps the darkness outside the holes unchanged.
				for (var i = 0; i < numPixels; i++)
				{
					pixelColors[i] = color;
				}

				tex.SetPixels(pixelColors);
				tex.Apply(false, false);
			}

			SetPixels(rect);
		}

		private void ClearHighlights()
		{
			var color = new Color(0, 0, 0, 0.4f);
			foreach (var rect in highlightRect)
			{
				// Clamps the rect into the texture so GetPixels gets a valid block; e.g. in a
				// 1080-wide texture, xMin 1000 with width 200 gives x = 1000 and w = 80.
				var x   = Mathf.Clamp((int) rect.xMin, 0, (int) highlightSprite.rect.xMax);
				var y   = Mathf.Clamp((int) rect.yMin, 0, (int) highlightSprite.rect.yMax);
				var w   = Mathf.Clamp((int) rect.width, 0, (int) (highlightSprite.rect.xMax - x));
				var h   = Mathf.Clamp((int) rect.height, 0, (int) (highlightSprite.rect.yMax - y));
				var pixels = highlightSprite.texture.GetPixels(x, y, w, h);

				for (var i = 0; i < pixels.Length; i++)
				{
					pixels[i] = color;
				}

				highlightSprite.texture.SetPixels(x, y, w, h, pixels);
			}

			// Empties all three lists, the static one included, so the next SetHighlight starts
			// again from a single hole.
			highlightRect.Clear();
			highlightRectLocal.Clear();
			highlightRectWorld.Clear();
		}

		/// <summary>
		/// Records the hole in both instance lists, clears its pixels to fully transparent, then
		/// softens its corners. Texture coordinates run up from the bottom-left, so j counts up
		/// from yMin and down from yMax.
		/// </summary>
		private void SetPixels(Rect highlightRect)
		{
			highlightRectLocal.Add(highlightRect);

			var worldRect = highlightRect;
			worldRect.x = rectTransform.rect.x + highlightRect.x;
			worldRect.y = rectTransform.rect.y + highlightRect.y;

			highlightRectWorld.Add(worldRect);

			var x   = Mathf.Clamp((int) highlightRect.xMin, 0, (int) highlightSprite.rect.xMax);
			var y   = Mathf.Clamp((int) highlightRect.yMin, 0, (int) highlightSprite.rect.yMax);
			var w   = Mathf.Clamp((int) highlightRect.width, 0, (int) (highlightSprite.rect.xMax - x));
			var h   = Mathf.Clamp((int) highlightRect.height, 0, (int) (highlightSprite.rect.yMax - y));
			var pixels = highlightSprite.texture.GetPixels(x, y, w, h);

			for (var i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Color.clear;
			}

			highlightSprite.texture.SetPixels(x, y, w, h, pixels);

			var c = Color.black;
			// Each pass copies one pixel of a 12 by 12 corner patch: alpha is read from the
			// matching corner of roundedSprite and written to the same corner of the hole, while
			// the colour stays black.
			for (var i = 0; i < 12; i++)
			{
				for (var j = 0; j < 12; j++)
				{
					c.a = roundedSprite.texture.GetPixel(i, j).a;
					highlightSprite.texture.SetPixel((int) highlightRect.xMin + i, (int) highlightRect.yMin + j, c);

					c.a = roundedSprite.texture.GetPixel(i, (int) roundedSprite.rect.height - j).a;
					highlightSprite.texture
					               .SetPixel((int) highlightRect.xMin + i, (int) highlightRect.yMax - j, c);

					c.a = roundedSprite.texture.GetPixel((int) roundedSprite.rect.width - i,
					                                     (int) roundedSprite.rect.height - j).a;
					highlightSprite.texture
					               .SetPixel((int) highlightRect.xMax - i, (int) highlightRect.yMax - j, c);

					c.a = roundedSprite.texture.GetPixel((int) roundedSprite.rect.width - i, j).a;
					highlightSprite.texture
					               .SetPixel((int) highlightRect.xMax - i, (int) highlightRect.yMin + j, c);
				}
			}

			// Uploads all the pixel changes at once, after every write is done.
			highlightSprite.texture.Apply();
			image.sprite = highlightSprite;
			image.color  = Color.black;

			// Qualified because the parameter hides the static list; the static copy is what the
			// next ClearHighlights repaints.
			TutorialPanel.highlightRect.Add(highlightRect);
		}

		public void Destroy()
		{
			// Calls Object.Destroy on this panel's GameObject, which Unity removes at the end of
			// the frame.
			Destroy(gameObject);
		}

		public void SetButtonState(bool state)
		{
			nextButton.gameObject.SetActive(state);
		}

		public void SetButtonText(string buttonText)
		{
			nextButtonText.text = buttonText;
		}

		public void SetButtonSizeAndPosition(Rect rect)
		{
			nextButton.GetComponent<RectTransform>().anchoredPosition = rect.position;
			nextButton.GetComponent<RectTransform>().sizeDelta        = rect.size;
		}

		/// <summary>
		/// The bounds are strict, so a point exactly on a hole's edge counts as outside.
		/// </summary>
		private bool IsHighlighted(int x, int y)
		{
			foreach (var rect in highlightRectLocal)
			{
				if (x > rect.xMin && x < rect.xMax && y > rect.yMin && y < rect.yMax)
				{
					return true;
				}
			}

			return false;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// Turns the point where the finger went down into the panel rect's local space, the
			// space highlightRectWorld uses; if the conversion fails, no event is raised.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
				    rectTransform, eventData.pressPosition, eventData.pressEventCamera, out var localPosition))
			{
				var found = false;
				foreach (var wrect in highlightRectWorld)
				{
					if (!wrect.Contains(localPosition))
						continue;
					found = true;
					break;
				}

				// Collects every UI element under the press, in the EventSystem's sort order, so
				// the click can go to whatever lies under the overlay.
				List<RaycastResult> raycastResuts = new List<RaycastResult>();
				EventSystem.current.RaycastAll(eventData, raycastResuts);
				if (!(found || ignoreWeirdLoop))
				{
					OnClickOther?.Invoke();
				}
				else
				{
					// Only the first result other than this panel is checked, because the break
					// ends the loop whether or not a button was found on it or on a parent. A
					// press on a non-button still raises OnFingerDown.
					foreach (var result in raycastResuts)
					{
						if (result.gameObject == gameObject)
							continue;
						var button = result.gameObject.GetComponent<Button>();
						if (button != null)
						{
							OnClickHighlight?.Invoke();
							// Calls the button's click handler directly, so the button reacts even
							// though the overlay took the press.
							button.OnPointerClick(eventData);
						}
						else
						{
							button = result.gameObject.GetComponentInParent<Button>();
							if (button != null)
							{
								OnClickHighlight?.Invoke();
								button.OnPointerClick(eventData);
							}
						}
						
						break;
					}

					OnFingerDown?.Invoke();
				}
			}
		}

		public void ButtonClick()
		{
			OnButtonClick?.Invoke();
		}
	}
}
