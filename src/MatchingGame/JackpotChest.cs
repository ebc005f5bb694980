/*
 * Handles one chest in the jackpot matching round. Its button passes the click to the MatchingGame
 * controller, then plays an open animation and effect that a coroutine hides 1.5 seconds later.
 * The controller uses the prize-image methods to show a revealed prize, preset a hidden decoy,
 * grey the chest or play a win animation. Children are looked up by name on every call. For a
 * winning chest, JackPotMoveStart arms Update to glide toward a target, and on arrival Update
 * calls the controller's AddWinMoveCompleted. JackPotMoveEnd restores the position saved in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MatchingGame
{
    public class JackpotChest : MonoBehaviour
    {
        public MatchingGame controller; 

        // Effect Objects
        public Animator ChestAni;
        /// <summary>
        /// These must match the child names, because every prize and button lookup uses them.
        /// </summary>
        const string NamePrizeImage = "PrizeImage";
        const string NameChestButton = "ChestButton";

        public Animator PrizeEffect;
        public GameObject OpenEffect;

        public AudioClip OpenSound;
        /// <summary>
        /// Gates movement in Update; it is set by JackPotMoveStart and cleared on arrival.
        /// </summary>
        private bool isSuccess = false;
        /// <summary>
        /// World position saved in Start, later restored by JackPotMoveEnd.
        /// </summary>
        private Vector3 originPos;

        private Transform moveTransform;
        private float moveWinSpeed;

        private void Start()
        {
            originPos = this.transform.position;
            moveWinSpeed = 5.0f;
        }

        MatchingGame GetLottery() {
            return controller;
        }

        Transform GetPrizeImageTransform() {
            return transform.FindChild(NamePrizeImage);
        }

        Transform GetCellButtonTransform() {
            return transform.FindChild(NameChestButton);
        }

        /// <summary>
        /// Resets the chest for a new round: prize hidden, button visible and clickable, chest
        /// animator shown.
        /// </summary>
        public void Play() {
            GetPrizeImageTransform().gameObject.SetActive(false);
            Transform button = GetCellButtonTransform();
            button.GetComponent<Button>().interactable = true;
            button.gameObject.SetActive(true);
            ChestAni.gameObject.SetActive(true);
        }

        public void Stop() {
            GetCellButtonTransform().GetComponent<Button>().interactable = false;
        }

        public void ButtonClicked() {
            // The controller goes first so it can record the prize and call ShowPrize before the
            // open animation starts.
            GetLottery().ChestSelected(this);
            OpenEffect.SetActive(true);

            ChestOpen();
        }

        public void ChestOpen(bool playSound = true) {
            if(playSound && OpenSound != null)
            {
            	SoundManager.Instance.PlayClip (OpenSound, false);
            }

            // Jumps to the open state and sets the state parameter for the animator's transitions.
            ChestAni.Play("open", 0);
            ChestAni.SetInteger("state", 1);

            StartCoroutine (EffectOff());
        }
        #region ChestImageMangement
        public void ShowPrize(Sprite _prizeSprite, Color _color) {
            Transform tf = GetPrizeImageTransform();
            SpriteRenderer image = tf.GetComponent<SpriteRenderer>();
            image.sprite = _prizeSprite;
            image.color = _color;
            tf.gameObject.SetActive(true);
            tf.GetComponent<Animator>().Play("openPrize", 0);

            GetCellButtonTransform().gameObject.SetActive(false);

            // Reveals the prize, colours it, plays its open animation and hides the button so the
            // chest cannot be clicked twice.
            PrizeEffect.StopPlayback();
        }

        /// <summary>
        /// Unlike ShowPrize, this only sets the sprite; the image stays in whatever active state it
        /// had, and its colour is unchanged.
        /// </summary>
        public void PrizeImageSet(Sprite _prizeSprite) {
            Transform tf = GetPrizeImageTransform();
            SpriteRenderer image = tf.GetComponent<SpriteRenderer>();
            image.sprite = _prizeSprite;

            GetCellButtonTransform().gameObject.SetActive(false);

            PrizeEffect.StopPlayback();
        }

        public void PrizeSetActive(bool _isActive) {
            Transform tf = GetPrizeImageTransform();
            tf.gameObject.SetActive(_isActive);
        }

        public void ChestGrayAnimation()
        {
            ChestAni.Play("gray", 0);
        }
        #endregion

        #region Misc

        public void SetPrizeColor(Color _color) {
            Transform tf = GetPrizeImageTransform();
            SpriteRenderer image = tf.GetComponent<SpriteRenderer>();
            image.color = _color;
        }

        /// <summary>
        /// Hides the chest animator and open effect after 1.5 seconds, leaving the prize image
        /// visible.
        /// </summary>
        IEnumerator EffectOff() {
            yield return new WaitForSeconds(1.5f);
            ChestAni.Stop ();
            ChestAni.gameObject.SetActive(false);
            OpenEffect.SetActive (false);
        }

        public void JackPotMoveStart(Transform _transform)
        {
            moveTransform = _transform;
            // Pushes the chest to local z -15 and scales it up while it travels.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -15);
            isSuccess = true;
            this.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

        }

        public void JackPotMoveEnd()
        {
            // Restoring the world position also undoes the z change made in JackPotMoveStart.
            this.transform.position = originPos;
            this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        private void Update()
        {
            if(isSuccess && moveTransform)
            {
                // Converting to Vector2 drops z. Each frame moves a fixed fraction of the
                // remaining gap: with speed 5 and deltaTime 0.02, a 2-unit gap shrinks by 0.2, so
                // the chest slows as it closes in.
                Vector2 distence = moveTransform.position - this.transform.position;
                this.transform.Translate(distence * moveWinSpeed * Time.deltaTime);

                // Unity's Vector2 equality allows a tiny tolerance, so this fires once the
                // remaining gap is negligible, and only once because isSuccess is cleared.
                if(distence == Vector2.zero)
                {
                    isSuccess = false;
                    controller.AddWinMoveCompleted();
                }
            }

        }

        public void WinAction()
        {
            Transform tf = GetPrizeImageTransform();
            tf.GetComponent<Animator>().Play("PrizeScaleWin", 0);
        }
        #endregion
    }
}
