/*
 * Colours an attached Image, or a Text when there is no Image, with the current palette's ui
 * colour on start and on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColoredUI : MonoBehaviour {

	Image img;
	Text text;

	void Start () {
		img = GetComponent<Image>();

		if (!img) {
			text = GetComponent<Text>();
		}

		RefreshColor ();
	}

	void OnEnable () {
		RefreshColor ();
	}

	public void RefreshColor() {
		if (img) {
			img.color = ColorSchema.currentSchema.ui;
		} else if (text) {
			text.color = ColorSchema.currentSchema.ui;
		}
	}
}
