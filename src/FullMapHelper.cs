/*
 * Moves the shared map and icon panels between a full-screen canvas and the minimap canvases,
 * switching the map's loaded config and scale, and drives the map camera from input while the full
 * map is shown. Init caches the screen size, camera and rects from DMMap.instance. FullMap and
 * MiniMap set the fullMap flag that Update checks. Each active frame, Update gathers pinch, pan
 * and key input into the zoom and position fields, clamps them, then writes position to the camera
 * and zoom to the loaded config. A fast one-finger swipe starts a LeanTween on this object that
 * feeds position through Inertia, and new touches or clamping cancel it.
 */
using UnityEngine;
using System.Collections;
using DMM;
using UnityEngine.UI;

public class FullMapHelper : MonoBehaviour {
    public RectTransform mapPanel;
    public Transform fullMapCanvas, miniMapCanvas, miniIconCanvas;
    public Button mapButton;
    public Mask mask;
    public DMMapIcon playerIcon;

    Vector2 screenSize;
    float maxZoomOut;
    /// <summary>
    /// Lower zoom bound; maxZoomOut, set to 500 in Init, is both the upper zoom bound and the
    /// half-extent of the area the view may cover.
    /// </summary>
    float maxZoomIn = 150;

    float maxPanV, maxPanH;
    /// <summary>
    /// Width over height of the canvas, set in FullMap; Update only works once fullMap is true, so
    /// the clamp never divides by an unset ratio.
    /// </summary>
    float ratio;

    DMMapConfig mapConfig;

    Camera cam;

    Vector3 position = Vector3.zero;
    Vector2 touchPos = Vector2.zero;
    Vector2 diff = Vector3.zero;
    float touchTime = 1;

    /// <summary>
    /// reposition forces one Update pass even when menu page 1 is not showing, so the camera is
    /// placed right after FullMap.
    /// </summary>
    bool fullMap, reposition;
    float zoom;
    RectTransform holderRect;
    RectTransform iconRect;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        screenSize = DMMap.instance.canvas.GetComponent<RectTransform>().sizeDelta;
        maxZoomOut = 500f;

        // Config 1 gets a square UI rect whose side is the canvas width.
        DMMap.instance.configs[1].uiPosition.sizeDelta = screenSize.x * Vector2.one;

        cam = DMMap.instance.DMMapCamera;
        zoom = cam.orthographicSize;
        position = cam.transform.position;

        holderRect = DMMap.instance.mapImage.GetComponent<RectTransform>();

        iconRect = DMMap.instance.iconContainer.GetComponent<RectTransform>();
    }

    public void FullMap()
    {      
        // For example, a 1920 by 1080 canvas gives about 1.78, which turns zoom into the vertical
        // half-extent in the clamp.
        ratio = screenSize.x / screenSize.y;

        mapPanel = DMMap.instance.mapPanel;
        // Parenting with worldPositionStays false, then zeroing scale offsets, position and
        // sizeDelta, makes the panel take its layout from the new canvas.
        mapPanel.transform.SetParent(fullMapCanvas, false);
        mapPanel.transform.localScale = Vector3.one;
        mapPanel.anchoredPosition = Vector2.zero;
        mapPanel.sizeDelta = Vector2.zero;

        // The mapPanel field is reused for the icon panel, so after this call it holds iconPanel.
        mapPanel = DMMap.instance.iconPanel;
        mapPanel.transform.SetParent(fullMapCanvas, false);
        mapPanel.transform.localScale = Vector3.one;
        mapPanel.anchoredPosition = Vector2.zero;
        mapPanel.sizeDelta = Vector2.zero;

        // The config must be loaded before mapConfig is read, because mapConfig follows
        // loadedConfig.
        DMMap.instance.LoadConfig(1);

        mapConfig = DMMap.instance.configs[DMMap.instance.loadedConfig];

        iconRect.anchoredPosition = Vector2.zero;
        holderRect.anchoredPosition = Vector2.zero;
        holderRect.sizeDelta = Vector2.one * 800;

        // Pointing the camera straight down makes position.x and position.z the map-plane axes
        // that panning and clamping change.
        cam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        position = DMMap.instance.FocusOnObject(QualityManager.Instance.Player);

        DMMap.instance.map.customScale = 0.8f;

        DMMap.instance.overlayImage.enabled = false;

        fullMap = true;

        reposition = true;

        if (playerIcon != null)
            playerIcon.rotate = true;

        mapButton.enabled = false;
    }

    public void MiniMap()
    {
        fullMap = false;

        mapPanel = DMMap.instance.mapPanel;
        mapPanel.transform.SetParent(miniMapCanvas, false);

        mapPanel.transform.localScale = Vector3.one;
        mapPanel.anchoredPosition = Vector2.zero;
        mapPanel.sizeDelta = Vector2.zero;

        mapPanel = DMMap.instance.iconPanel;
        mapPanel.transform.SetParent(miniIconCanvas, false);

        mapPanel.transform.localScale = Vector3.one;
        mapPanel.anchoredPosition = Vector2.zero;
        mapPanel.sizeDelta = Vector2.zero;

        
        DMMap.instance.LoadConfig(0);

        mapConfig = DMMap.instance.configs[DMMap.instance.loadedConfig];

        DMMap.instance.map.customScale = 0.12f;

        DMMap.instance.overlayImage.enabled = true;

        if (playerIcon != null)
            playerIcon.rotate = false;

        mapButton.enabled = true;
    }

    private void ClampCameraPosition()
    {
        // zoom acts as the view's half-width. With zoom 200 and x 350, 550 exceeds 500, so x
        // becomes 300. Any running fling tween is cancelled because it would keep writing the
        // out-of-range value.
        if (zoom + position.x > maxZoomOut)
        {
            LeanTween.cancel(gameObject);
            position.x = maxZoomOut - zoom;
        }
        else if (zoom - position.x > maxZoomOut)
        {
            LeanTween.cancel(gameObject);
            position.x = zoom - maxZoomOut;
        }

        // The vertical half-extent is zoom divided by ratio. With zoom 200, ratio 2 and z at -450,
        // 100 + 450 exceeds 500, so z becomes -400.
        if (zoom / ratio + position.z > maxZoomOut)
        {
            LeanTween.cancel(gameObject);
            position.z = maxZoomOut - zoom / ratio;
        }
        else if (zoom / ratio - position.z > maxZoomOut)
        {
            LeanTween.cancel(gameObject);
            position.z = zoom / ratio - maxZoomOut;
        }

        // Height is forced to 25 each frame, whatever the input did.
        position.y = 25;
    }

    private void ClampCameraZoom()
    {
        // Keeps zoom within 150 to 500; Update runs this before the position clamp, so the edges
        // are computed with the clamped zoom.
        if (zoom > maxZoomOut)
            zoom = maxZoomOut;
        else if (zoom < maxZoomIn)
            zoom = maxZoomIn;
    }

    void Update()
    {
        if (fullMap)
        {
            if (UI.Instance.mainUI.currentPageNo == 1 || reposition)
            {
                // Cleared at once, so reposition gives only a single pass outside page 1.
                reposition = false;

                if (Input.touchCount == 2)
                {
                    LeanTween.cancel(gameObject);
                    PinchZoom();
                }
                else if (Input.touchCount == 1)
                {
                    LeanTween.cancel(gameObject);
                    TouchPan();
                }

                // Keys are read every pass, in addition to any touch input.
                KeyboardPanZoom();

                ClampCameraZoom();
                ClampCameraPosition();

                cam.transform.position = position;
                mapConfig.zoom = zoom;
            }
        }
    }

    private void TouchPan()
    {
        Touch touch;

        touch = Input.GetTouch(0);

        switch (touch.phase)
        {
            case TouchPhase.Began:
                touchPos = touch.position;
                touchTime = Time.realtimeSinceStartup;
              break;

            case TouchPhase.Moved:
                // The pan scales with the current view size: an orthographic size of 250 gives a
                // factor of 1, so a 10-pixel drag moves 10 units, opposite the finger.
                diff = touch.deltaPosition * cam.orthographicSize / maxZoomOut * 2f;
                position -= new Vector3(diff.x, 0, diff.y);
                break;

            
            case TouchPhase.Ended:
                float time = Time.realtimeSinceStartup - touchTime;
                float mag = Vector2.Distance(touchPos, touch.position);

                // A fling needs a speed above 100 pixels per second from touch-down to release,
                // and no pinch in the last half second. It reuses the last Moved delta, scaled by
                // 10 times (1 + size/500), so size 250 gives 15 times, eased out over one second.
                if (mag / time > 100 && Time.realtimeSinceStartup - zoomedAt > 0.5f)
                {
                    diff *= 10f * (1+ cam.orthographicSize / maxZoomOut);
                    LeanTween.value(gameObject, Inertia, position, position - new Vector3(diff.x, 0, diff.y), 1f).setUseEstimatedTime(true).setEase(LeanTweenType.easeOutSine);
                }

                    break;
        }
    }

    private void KeyboardPanZoom()
    {
        float xAxis = 0;

        // A wins over D and W over S when both are held; each moves one unit per frame.
        if (Input.GetKey(KeyCode.A))
        {
            xAxis = 1;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            xAxis = -1;
        }

        float yAxis = 0;

        if (Input.GetKey(KeyCode.W))
        {
            yAxis = 1;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            yAxis = -1;
        }

        position -= new Vector3(xAxis, 0, yAxis);

        float zAxis = 0;

        // Z raises zoom (wider view) and X lowers it, by one per frame.
        if (Input.GetKey(KeyCode.Z))
        {
            zAxis = 1;
        }
        else if (Input.GetKey(KeyCode.X))
        {
            zAxis = -1;
        }

        zoom += zAxis;
    }

    /// <summary>
    /// The tween callback only sets position; Update still clamps it and applies it to the camera.
    /// </summary>
    void Inertia(Vector3 val)
    {
        position = val;
    }

    System.Collections.IEnumerator ApplyInertia(Vector3 position)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsed = 0f;
        float prevTime = startTime;

        while(elapsed < 1f)
        {
            elapsed = Time.realtimeSinceStartup - startTime;
            
            cam.transform.position = Vector3.Lerp(cam.transform.position, position, (Time.realtimeSinceStartup - prevTime) * 10f);
            prevTime = Time.realtimeSinceStartup;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Time of the last pinch, used to suppress a fling that directly follows zooming.
    /// </summary>
    float zoomedAt = 0f;

    private void PinchZoom()
    {
        Touch touchZero = Input.GetTouch(0);
        Touch touchOne = Input.GetTouch(1);

        Vector3 touchZeroPrevPos = (touchZero.position - touchZero.deltaPosition);
        Vector3 touchOnePrevPos = (touchOne.position - touchOne.deltaPosition);

        float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

        // Fingers moving closer raise zoom: a previous distance of 300 and a current one of 280
        // add 20.
        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

        zoom += deltaMagnitudeDiff;

        zoomedAt = Time.realtimeSinceStartup;
    }
}
