/*
 * Slides a panel across the screen and pauses game time while it is shown. open() places it at x
 * -500, and Update moves it right until it stops at x 0. close() snaps it back to 0, and Update
 * keeps moving it right until it passes 580, then hides it.
 */
using UnityEngine;

public class UIDog : MonoBehaviour {
    public GameObject butt;
    public GameObject torso;
    public GameObject face;
    private int openTimer;
    private int closeTimer;
    private bool easing;
    public bool isOpen;

    // Use this for initialization
    private void Start () {
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        torso.transform.localScale = new Vector3(GlobalSettings.screenWidthInPixels * 1f, torso.transform.localScale.y, torso.transform.localScale.z);
        // The face sits just past the right end of the stretched torso. For example, a width of
        // 1080 gives 540 + 102.5 = 642.5; the butt mirrors this on the left.
        face.transform.localPosition = new Vector3(GlobalSettings.screenWidthInPixels * 1f / 2f + 102.5f, face.transform.localPosition.y, face.transform.localPosition.z);
        butt.transform.localPosition = new Vector3(-GlobalSettings.screenWidthInPixels * 1f / 2f - 102.5f, butt.transform.localPosition.y, butt.transform.localPosition.z);
    }
    
    public void open() {
        // A nonzero timer means the panel is already sliding in, so repeated calls do nothing.
        if (openTimer == 0) {
            openTimer = 1;
            closeTimer = 0;
            gameObject.SetActive(true);
            transform.localPosition = new Vector3(-500, transform.localPosition.y, transform.localPosition.z);
            Time.timeScale = 0f;
            if (face.activeInHierarchy) {
                SoundManager.instance.playSound(SoundManager.instance.transitionAudioClip, .4f);
            }
        }
    }

    public void close() {
        if (closeTimer == 0) {
            closeTimer = 1;
            openTimer = 0;
            transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
            // Time resumes unless a GameController exists and its level-select timer is still
            // running.
            if (!GameController.instance || GameController.instance.openLevelSelectTimer == 0) {
                Time.timeScale = 1f;
            }
        }
    }
    void Update() {
        if (openTimer > 0) {
            openTimer++;
            // Update still runs when timeScale is 0, so the slide moves 30 units per frame even
            // while the game is paused.
            transform.Translate(new Vector2(30, 0));
            if (transform.localPosition.x > 0) {
                transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
                openTimer = 0;
                isOpen = true;
            }
        } else if (closeTimer > 0) {
            isOpen = false;
            closeTimer++;
            transform.Translate(new Vector2(30, 0));
             if (transform.localPosition.x > 580) {
                closeTimer = 0;
                gameObject.SetActive(false);
            }
        }
    }

    public void setVisible(bool v) {
        butt.SetActive(v);
        torso.SetActive(v);
        face.SetActive(v);
    }
}
