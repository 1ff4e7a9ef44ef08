/*
 * Plays a cutscene as a run of page prefabs loaded from an asset bundle, showing one page while
 * the following one loads and waits inactive. CutsceneManager queues page names from
 * AssignCutscenes, loads only after Initialize has set up the bundle manager, and on each
 * metronome beat forwards the beat to the current page and performs any advance a click requested.
 * A page shows its panels in order, and a panel reveals its items one by one as each prior item
 * can continue. After the last panel finishes, the manager destroys the page and promotes the
 * preloaded one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cutscene {
    public class CutsceneManager : MonoBehaviour {
        protected bool isAssetBundleManagerInitialized = false;
        [SerializeField]
        private Metronome ticker;

        public Metronome Ticker {
            get {
                // Falls back to the game state manager's UI ticker when none is serialized; it can
                // still be null, so callers check it.
                if (null == this.ticker && null != GameStateManager.Get(false)) {
                    this.ticker = GameStateManager.Get(false).UITicker;
                }

                return this.ticker;
            }
        }

        private Metronome.Beat beat;
        protected Metronome.Beat Beat {
            get {
                // Created once with its handler subscribed once, so the instance AssignCutscenes
                // registers is the same one Reset unregisters.
                if (null == this.beat) {
                    this.beat = new Metronome.Beat("CutsceneManager - " + this.gameObject.name);
                    this.beat.OnBeat += this.OnBeat;
                }
                return this.beat;
            }
        }
        protected void OnBeat(Metronome metronome)
        {
            // Clicks only raise advanceFlag; the advance itself happens here, on the next beat, so
            // page changes line up with the ticker.
            if (this.advanceFlag) {
                this.advanceFlag = false;
                this.Advance();
            }

            if (null != this.CurrentPage) {
                this.CurrentPage.Beat();
            }
        }

        public UnityEngine.UI.Image loadingSprite;
        
        public string cutscenePackageName = string.Empty;
        public string[] cutscenePrefabNames = new string[0];

        public Queue<string> pagesToLoad = new Queue<string>();
        public Queue<string> PagesToLoad {
            get {
                return this.pagesToLoad;
            }
        }

        /// <summary>
        /// Appends to the queue without clearing it; names are later loaded from the bundle
        /// "cutscene/" plus bundleName, and the beat is registered only when a ticker is found.
        /// </summary>
        public void AssignCutscenes(string bundleName, string[] prefabNames)
        {
            this.cutscenePackageName = bundleName;
            for (int i = 0; i < prefabNames.Length; i++) {
                this.pagesToLoad.Enqueue(prefabNames[i]);
            }
            
            if (null != this.Ticker) {
                this.Ticker.RegisterOnTick(this.Beat);
            }
        }
        
        AssetBundles.AssetBundleLoadAssetOperation currentAsset;
        [SerializeField]
        private CutscenePage currentPage;

        public CutscenePage CurrentPage {
            get {
                return this.currentPage;
            }
        }

        AssetBundles.AssetBundleLoadAssetOperation nextAsset;

        [SerializeField]
        private CutscenePage nextPage;

        /// <summary>
        /// Runs every Update after initialization and again after a page is destroyed. With no page
        /// shown and none loading, it either starts loading the current page or promotes a ready
        /// next page, and then, while names remain, keeps one next-page load going. From a fresh
        /// queue A, B, C the first call dequeues A for the current page and B for the next, leaving
        /// C.
        /// </summary>
        public void CheckResources()
        {
            if (null == this.currentPage && null == this.currentAsset) {
                if (null == this.nextPage && null == this.nextAsset) {
                    if (false == this.IsFinished() && this.isAssetBundleManagerInitialized) {
                        StartCoroutine(this.InstantiateCurrentGameObjectAsync("cutscene/" + this.cutscenePackageName, this.PagesToLoad.Dequeue()));
                    }
                } else {
                    if (null != this.nextPage) {
                        this.currentPage = this.nextPage;
                        this.currentPage.gameObject.SetActive(true);
                        this.nextPage = null;
                    }
                }
            }

            if (this.IsFinished()) {
                return;
            }

            if (null == this.nextPage && null == this.nextAsset) {
                StartCoroutine(this.InstantiateNextGameObjectAsync("cutscene/" + this.cutscenePackageName, this.PagesToLoad.Dequeue()));
            }
        }

        protected IEnumerator Initialize()
        {
            // A negative previous volume tells GetBackingVolume to use the page's target straight
            // away, with no ease.
            this.previousBackingVolume = -1.0f;

            DontDestroyOnLoad(this.gameObject);
            
            AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(AssetBundles.AssetBundleManager.GetStreamingAssetsPath() + "/");
            
            AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();
            
            if (null != request) {
                yield return StartCoroutine(request);
            }

            this.isAssetBundleManagerInitialized = true;
        }

        /// <summary>
        /// currentAsset stays set for the whole load, which is what IsLoaded reports. It is cleared
        /// even when no prefab comes back, so CheckResources then moves on to the next page.
        /// </summary>
        protected IEnumerator InstantiateCurrentGameObjectAsync(string assetBundleName, string assetName)
        {
            float startTime = Time.realtimeSinceStartup;

            // StartCoroutine runs this coroutine up to its first yield at once, so currentAsset is
            // already set when CheckResources continues.
            this.currentAsset = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
            if (null == this.currentAsset) {
                yield break;
            }

            yield return StartCoroutine(this.currentAsset);

            GameObject prefab = this.currentAsset.GetAsset<GameObject>();

            if (null != prefab) {
                GameObject go = Instantiate(prefab);
                this.AssignCurrentPage(go);
            }
            
            float diffTime = Time.realtimeSinceStartup - startTime;
            if (null != prefab) {
                Debug.Log(assetName + " was loaded successfully in " + diffTime + " seconds");
            } else {
                Debug.LogWarning(assetName + " wasn't loaded after " + diffTime + " seconds");
            }

            this.currentAsset = null;
        }

        /// <summary>
        /// Same flow as the current-page load but tracked by nextAsset; the page it creates is
        /// parked inactive by AssignNextPage.
        /// </summary>
        protected IEnumerator InstantiateNextGameObjectAsync(string assetBundleName, string assetName)
        { 
            float startTime = Time.realtimeSinceStartup;

            this.nextAsset = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
            if (null == this.nextAsset) {
                yield break;
            }

            yield return StartCoroutine(this.nextAsset);

            GameObject prefab = this.nextAsset.GetAsset<GameObject>();

            if (null != prefab) {
                GameObject go = Instantiate(prefab);
                this.AssignNextPage(go);
            }
            
            float diffTime = Time.realtimeSinceStartup - startTime;
            if (null != prefab) {
                Debug.Log(assetName + " was loaded successfully in " + diffTime + " seconds");
            } else {
                Debug.LogWarning(assetName + " wasn't loaded after " + diffTime + " seconds");
            }

            this.nextAsset = null;
        }

        /// <summary>
        /// True as soon as no names are left in the queue, even while pages are still loading or
        /// showing; IsComplete also checks those.
        /// </summary>
        public bool IsFinished()
        {
            return this.PagesToLoad.Count == 0;
        }

        public bool IsComplete()
        {
            return this.IsFinished() && this.IsLoaded() && null == this.CurrentPage;
        }

        public bool IsLoaded()
        {
            return null == this.currentAsset;
        }

        public bool IsNextLoaded()
        {
            return null == this.nextAsset;
        }

        /// <summary>
        /// True when no load is in flight and the current page has reached its last panel with
        /// every shown panel done, so Advance will replace the page.
        /// </summary>
        public bool ReadyForNextPage()
        {
            return this.IsLoaded() && this.IsNextLoaded() && null != this.CurrentPage && this.CurrentPage.IsPagePending();
        }

        /// <summary>
        /// True when no load is in flight and every item on the shown panels can continue, so
        /// Advance will move on a panel.
        /// </summary>
        public bool ReadyForNextPanel()
        {
            return this.IsLoaded() && this.IsNextLoaded() && null != this.CurrentPage && this.CurrentPage.CanAdvance();
        }

        public bool advanceFlag;
        public float previousBackingVolume = -1.0f;

        public void AssignCurrentPage(GameObject go)
        {
            if (null != go) {
                go.transform.SetParent(this.transform, false);

                CutscenePage page = go.GetComponent<CutscenePage>();
                if (null != page) {
                    if (null != this.currentPage) {
                        this.previousBackingVolume = this.currentPage.easeVolumeTo;
                    }
                    this.currentPage = page;
                    this.currentPage.Init();
                    this.currentPage.gameObject.SetActive(true);
                    return;
                }
            }
            Debug.LogError("Unable to assign current page to GameObject " + (null != go ? go.name + "; missing CutscenePage" : "UNDEFINED"));
        }

        public void AssignNextPage(GameObject go)
        {
            if (null != go) {
                go.transform.SetParent(this.transform, false);
                
                CutscenePage page = go.GetComponent<CutscenePage>();
                if (null != page) {
                    this.nextPage = page;
                    // Kept inactive so it neither updates nor shows until CheckResources promotes
                    // it.
                    this.nextPage.gameObject.SetActive(false);
                    return;
                }
            }
            Debug.LogError("Unable to assign next page to GameObject " + (null != go ? go.name + "; missing CutscenePage" : "UNDEFINED"));
        }
        
        public void Advance()
        {
            if (this.ReadyForNextPage() || this.ReadyForNextPanel()) {
                // Centers the manager on the main camera's x and y while keeping its own z, so the
                // page lines up with the camera.
                this.transform.position = new Vector3(
                    UnityEngine.Camera.main.transform.position.x,
                    UnityEngine.Camera.main.transform.position.y,
                    this.transform.position.z);

                // On the last panel the whole page is replaced; otherwise only the panel counter
                // moves on.
                if(this.CurrentPage.IsPageDone()) {
                    // The outgoing page's target volume becomes the promoted page's starting volume.
                    this.previousBackingVolume = this.currentPage.easeVolumeTo;
                    Destroy(this.currentPage.gameObject);

                    this.currentPage = null;

                    // With currentPage cleared, CheckResources can promote a preloaded page right
                    // away and start the following load.
                    this.CheckResources();

                    Resources.UnloadUnusedAssets();
                } else {
                    this.CurrentPage.Advance();
                }
            } else {
                // Clears a request raised when the page was no longer ready, so it does not fire
                // on a later beat.
                this.advanceFlag = false;
            }
        }

        private void Update()
        {
            if (false == this.isAssetBundleManagerInitialized) {
                return;
            }

            this.CheckResources();

            if (Input.GetMouseButtonDown(0)) {
                this.OnClick();
            }

            if (false == CurrentPage) {
                return;
            }

            this.SetBackingVolume(
                this.CurrentPage.GetBackingVolume(this.previousBackingVolume));
        }

        public void OnClick()
        {
            // Clicks while nothing is ready are dropped rather than queued; |= keeps an earlier
            // request until the next beat consumes it.
            if (this.ReadyForNextPage() || this.ReadyForNextPanel()) {
                this.advanceFlag |= Input.GetMouseButtonDown(0);
            }
        }

        /// <summary>
        /// Removes both pages, stops any load still in progress and empties the queue.
        /// </summary>
        public void Skip()
        {
            // Before initialisation no page loads, and Initialize must run on.
            if (this.isAssetBundleManagerInitialized) {
                // Stopped coroutines never reach their own clearing step, so both asset fields are
                // cleared here; otherwise IsLoaded and IsNextLoaded would stay false.
                StopAllCoroutines();
                this.currentAsset = null;
                this.nextAsset = null;
            }

            if (null != this.currentPage) {
                Destroy(this.currentPage.gameObject);
                this.currentPage = null;
            }

            if (null != this.nextPage) {
                Destroy(this.nextPage.gameObject);
                this.nextPage = null;
            }

            this.PagesToLoad.Clear();
        }
        
        public void Reset()
        {
            // Unregisters the same Beat instance that AssignCutscenes registered. Reset is also a
            // Unity editor message, so resetting the component in the editor runs this too.
            if (null != this.Ticker) {
                this.Ticker.UnregisterOnTick(this.Beat);
            }
        }

        public void Start()
        {
            if (false == this.DEBUG_ValidatePages()) {
                Debug.LogError("Cutscene is all fucked up for some reason.");
            } else if (Debug.isDebugBuild) {
                Debug.Log("Cutscene pages for " + this.gameObject.name + " validated.");
            }

            if (false == this.isAssetBundleManagerInitialized) {
                StartCoroutine(this.Initialize());
            }
        }

        protected void SetBackingVolume(float newVolume)
        {
        }

        public bool DEBUG_ValidatePages()
        {
            return true;
        }
    }

    /// <summary>
    /// Holds an ordered list of panels; panelCounter is the latest panel reached, and that panel
    /// plus every earlier one keep updating and receiving beats, so earlier panels stay up.
    /// </summary>
    public class CutscenePage : MonoBehaviour {
        public float easeVolumeDuration = 0.0f;
        public float easeVolumeTo = 1.0f;
        public Ease.EaseTypes easeVolumeFunc;
        protected float timer = 0.0f;

        public void Init()
        {
            this.timer = 0.0f;
            for (int i = 0; i < this.panels.Count; i++) {
                this.panels[i].Init();
            }
        }

        /// <summary>
        /// Eases from start to easeVolumeTo over easeVolumeDuration using the page timer. With
        /// start 0.2, target 1.0, duration 2 and timer 1, progress is 0.5, and if the ease gives
        /// 0.5 the volume is 0.6. A negative start such as the -1 marker skips the ease.
        /// </summary>
        public float GetBackingVolume(float start)
        {
            if (this.easeVolumeDuration > 0.0f && start >= 0.0f) {
                return Mathf.Lerp(
                    start,
                    this.easeVolumeTo,
                    Ease.EnumToFunc(this.easeVolumeFunc)(Mathf.Clamp01(this.timer / this.easeVolumeDuration), 0.0f, 1.0f, 1.0f));
            } else {
                return this.easeVolumeTo;
            }
        }

        /// <summary>
        /// A panel counts as done five beats after all its items can continue: the buffer drops
        /// from 4 through 3, 2, 1 and 0 to -1, and IsDone needs it below zero.
        /// </summary>
        [System.Serializable]
        protected class CutscenePanel {
            protected const int EOP_BUFFER_SIZE = 4;
            [SerializeField]
            private CutsceneItem[] items = new CutsceneItem[0];
            protected int eopBuffer = EOP_BUFFER_SIZE;

            public void UpdateTweens()
            {
                for (int i = 0; i < this.items.Length; i++) {
                    this.items[i].UpdateTweens();
                }                
            }

            public void Beat()
            {
                // Checked before this beat's reveals, so an item that becomes able to continue
                // during the reveal below is counted from the next beat.
                if (this.CanAdvance()) {
                    this.eopBuffer--;
                }

                for (int i = 0; i < this.items.Length; i++) {
                    if (false == this.items[i].ShowingTweens) {
                        // An item appears only once the item before it can continue; since showing
                        // may set CanContinue at once, several items can appear in one beat.
                        if (i == 0 || true == this.items[i - 1].CanContinue) {
                            this.items[i].ShowCutsceneItem();
                        }
                    }
                }
            }

            public bool IsDone()
            {
                return this.eopBuffer < 0;
            }

            public bool CanAdvance()
            {
                for (int i = 0; i < this.items.Length; i++) {
                    if (false == this.items[i].CanContinue) {
                        return false;
                    }
                }
                return true;
            }

            public void Init()
            {
                this.eopBuffer = EOP_BUFFER_SIZE;
            }
        }

        [SerializeField]
        protected List<CutscenePanel> panels = new List<CutscenePanel>();

        private int panelCounter;

        public bool IsPageDone()
        {
            return this.panelCounter >= this.panels.Count - 1;
        }

        public void Advance()
        {
            // Increments the counter, then caps it at panels.Count, one past the last index; the
            // loops below clamp back to the last panel.
            this.panelCounter = Mathf.Min(this.panelCounter += 1, this.panels.Count);
        }

        public void Update()
        {
            this.timer += Time.unscaledDeltaTime;

            bool allPanelsDone = true;

            // Walking down from the clamped counter updates the latest panel and every earlier
            // one, and allPanelsDone stays true only when each of them has run out its buffer.
            for (int i = Mathf.Min(this.panelCounter, this.panels.Count - 1); i >= 0; i--) {
                this.panels[i].UpdateTweens();
                allPanelsDone &= this.panels[i].IsDone();
            }

            // Panels advance by themselves once all shown ones are done, but never past the last;
            // leaving the page is up to the manager.
            if (allPanelsDone && this.panelCounter < this.panels.Count - 1) {
                this.Advance();
            }
        }

        public void Beat()
        {
            for (int i = Mathf.Min(this.panelCounter, this.panels.Count - 1); i >= 0; i--) {
                this.panels[i].Beat();
            }
        }

        public bool IsPagePending()
        {
            // Pending means the last panel is reached and every panel up to it is done.
            if (this.panelCounter < this.panels.Count - 1) {
                return false;
            }
            
            for (int i = Mathf.Min(this.panelCounter, this.panels.Count - 1); i >= 0; i--) {
                if (false == this.panels[i].IsDone()) {
                    return false;
                }
            }

            return true;
        }

        public bool CanAdvance()
        {
            for (int i = Mathf.Min(this.panelCounter, this.panels.Count - 1); i >= 0; i--) {
                if (false == this.panels[i].CanAdvance()) {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A sprite plus tweens that starts hidden, appears when its panel calls ShowCutsceneItem, and
    /// latches CanContinue once its tweens are done and its blocking ticks have passed.
    /// </summary>
    public class CutsceneItem : MonoBehaviour {
        private SpriteRenderer sprite;
        public SpriteRenderer Sprite {
            get {
                if (null == this.sprite) {
                    this.sprite = this.GetComponentInChildren<SpriteRenderer>();
                }
                return this.sprite;
            }
        }

        [SerializeField]
        private CutsceneManager parentCS;

        public Metronome Ticker {
            get {
                if (null == this.parentCS) {
                    this.parentCS = this.gameObject.GetComponentInParent<CutsceneManager>();

                    if (null == this.parentCS) {
                        throw new System.Exception();
                    }
                }

                return this.parentCS.Ticker;
            }
        }

        protected Metronome.Beat ticks;
        public Metronome.Beat Ticks {
            get {
                if (null == this.ticks) {
                    this.ticks = new Metronome.Beat("CutsceneItem_" + this.gameObject.name, Metronome.Rhythm.Semiquaver, Metronome.Rhythm.Semiquaver);
                    this.ticks.OnBeat += this.IncBlockingTickTimer;
                }
                return this.ticks;
            }
        }

        /// <summary>
        /// Ticks that must be counted before the item can continue; with 4, IsBlocking holds until
        /// the fourth tick.
        /// </summary>
        public int blockingTicks = 0;
        protected int blockingTickTimer = 0;
        public void IncBlockingTickTimer(Metronome metronome)
        {
            // Only ticks from the metronome this beat is registered with are counted.
            if (metronome == this.Ticks.currentMetronome) {
                this.blockingTickTimer++;
            }
        }

        public BaseCutsceneTween[] tweens = new BaseCutsceneTween[0];

        public bool ShowingTweens {
            get;
            protected set;
        }

        public bool CanContinue {
            get;
            protected set;
        }

        public virtual bool IsBlocking()
        {
            return this.blockingTickTimer < this.blockingTicks;
        }

        private void OnEnable()
        {
            // In debug builds an empty tweens array is filled from child tweens, with a warning.
            if (Debug.isDebugBuild && this.tweens.Length <= 0) {
                this.tweens = this.GetComponentsInChildren<BaseCutsceneTween>();
                if (this.tweens.Length > 0) {
                    Debug.LogWarning("CutsceneItem " + this.gameObject.name + " is missing tweens that it is parents of; possible optimization should be done before publishing.", this.gameObject);
                }
            }

            // On every enable the item is hidden, its tweens stopped and both flags cleared, so a
            // page can reveal it again from scratch.
            this.Sprite.color = Color.clear;
            for (int i = 0; i < this.tweens.Length; i++) {
                this.tweens[i].enabled = false;
            }
            this.ShowingTweens = false;
            this.CanContinue = false;
        }

        private void OnDisable()
        {
            this.Ticks.UnregisterWithMetronome();
        }

        public void ShowCutsceneItem()
        {
            this.Ticks.RegisterWithMetronome(this.Ticker);

            this.Sprite.color = Color.white;
            
            bool tweensDone = true;
            for (int i = 0; i < this.tweens.Length; i++) {
                this.tweens[i].InitTween();
                this.tweens[i].enabled = true;

                tweensDone &= this.tweens[i].CanContinue();
            }

            // CanContinue is latched with |=, so once true it stays true until the next OnEnable;
            // it is set at once when the tweens report done and no ticks block.
            this.CanContinue |= tweensDone && false == this.IsBlocking();
            this.ShowingTweens = true;
        }   
        public void UpdateTweens()
        {
            if (false == this.ShowingTweens) {
                return;
            }

            bool tweensDone = true;
            for (int i = 0; i < this.tweens.Length; i++) {
                // &= always evaluates its right side, so every tween keeps updating even after one
                // reports it is not finished.
                tweensDone &= this.tweens[i].Update();
            }

            this.CanContinue |= tweensDone && false == this.IsBlocking();
        }
    }
}
