/*
 * Scales a UI element up while the pointer hovers over it and back down when it leaves, and shows
 * a reticle at pointerPosition during hover. Hover detection depends on the parent canvas's render
 * mode: screen-space canvases use a rect test, and world-space canvases use a physics raycast. All
 * timing uses unscaled delta time, so the effect still runs when the time scale is 0.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class UIButtonScript : MonoBehaviour
{
    //Scale up to function: -(cos(pi * t) - 1) / 2
    [SerializeField] private GameObject UIElement;
    private bool isHovering;
    private float time;
    public GameObject pointerPosition;
    public GameObject buttonReticle;
    public float speed = 1f;
    public float scaleFactor = 1f;
    
    private Vector3 startScale = Vector3.one;
    private Vector3 currentScale;

    private void Start()
    {
        // Defaults to this object when no element is assigned.
        if(UIElement == null) UIElement = gameObject;
        startScale = UIElement.transform.localScale;
        currentScale = startScale;
    }

    void Update()
    {
        Canvas currentCanvas = gameObject.GetComponentInParent<Canvas>();
        //Let's keep this since we'll be switching between mouse- and joystick input
        if (currentCanvas.renderMode == RenderMode.ScreenSpaceCamera ||
            currentCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            RectTransform trans = gameObject.GetComponent<RectTransform>();
            // An overlay canvas passes a null camera and a camera-space canvas passes its
            // worldCamera, as the rect test requires.
            isHovering = RectTransformUtility.RectangleContainsScreenPoint(trans, Input.mousePosition, 
                currentCanvas.renderMode == RenderMode.ScreenSpaceCamera ? currentCanvas.worldCamera : null);
        } else if (currentCanvas.renderMode == RenderMode.WorldSpace)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Hover is true only when the nearest raycast hit is this object's own transform.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform == transform)
                {
                    isHovering = true;
                }
                else
                {
                    isHovering = false;
                }
            }
            else
            {
                isHovering = false;
            }
        }
        
        if (isHovering)
        {
            time += Time.unscaledDeltaTime * speed;
            // t = (1 - cos(pi*time))/2 gives 0 at time 0, 0.5 at 0.5 and 1 at 1; since time keeps
            // growing while hovering, t returns to 0 at time 2, so the scale pulses.
            float t = -(Mathf.Cos(Mathf.PI * time) - 1) / 2;
            buttonReticle.transform.position = pointerPosition.transform.position;
            buttonReticle.SetActive(true);
            currentScale = Vector3.Slerp(startScale, startScale * scaleFactor, t);
        }
        else
        {
            buttonReticle.SetActive(false);
            time = 0;
            // Eases back toward the start scale by a fraction of about ten times the frame time
            // per frame.
            currentScale = Vector3.Lerp(currentScale, startScale, Time.unscaledDeltaTime * 10);
        }
        UIElement.transform.localScale = currentScale;
    }

    private void OnEnable()
    {
        currentScale = startScale;
    }
}
