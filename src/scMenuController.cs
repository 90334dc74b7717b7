using UnityEngine;

/// <summary>
/// Base scroller that lays out a ring of pooled points 360 / m_degreesBetweenZones apart (8 for 45
/// degrees). Menu items are shown on those points and recycled circularly as they scroll off.
/// </summary>
public class scMenuController : MonoBehaviour
{
    //--All the menu items that are in the scroll
    protected scMenuItem[] m_menuItemList;
    //--All the points we need our menu items to go to
    private scMenuPoint[] m_pointList;
    //--All the positions log will snap to
    private Vector3[] m_lockPositions;
    //--Scroll speed
    private float speed;
    //--max speed threshold
    private float maxSpeed = 250f;
    //--The mouse position from last frame so we can calculate speed
    private Vector2 m_lastTouchPos;
    //--Did we touch last frame? So we can calculate speed without dividing by 0
    private bool m_lastFrameTouched;
    //--How many degrees we want a scroll element to travel over
    protected float m_degreesBetweenZones = 45f;

    //--Index for at which point in the list we are for the top of the list. We are using a moving circular array
    private int m_topIndex;
    //--Index for at which point in the list we are for the bot of the list. We are using a moving circular array
    private int m_bottomIndex;

    //--The "visual" top of the list. We are using a moving circular array
    private int m_menuItemTopIndex;
    //--The "visual" bottom of the list. We are using a moving circular array
    private int m_menuItemBottomIndex;

    //--Flag to lock the scroll so we we ease to the lock position
    private bool m_positionsLocked;

    //--Flag to force the scroll to lock into place
    private bool m_doLock;

    //--The TouchBegin position so we can better control single clicking
    private Vector3 m_touchBeginPos;

    //--Reference to the camera for doing math
    protected scLevelSelectCamera m_camera;
    //--How much to radius changes between the zones and the middle of the menu
    protected float m_radiusChanger;

    protected scGlobalMenuController m_globalMenuController;

    //--The index in teh list we mark as our "center"
    private int m_selectableIndex;

    private int m_indexStartSelected;

    //--Howmuch we have to offset all the math to get out selectable index. Not a very good implementation, but it dos work
    private int m_offSet;

    //--Flag to stop input handling in frame and avoid a bunch of null refences
    protected bool m_disabled;

    //--scCOntroller - Used for saving player level count after an item is selected
    protected scController m_controller;

    //--Reference our UI audio thing
    private scUIAudio m_uiAudio;

    //--How much we can move before a touch is considered a swipe
    private float m_touchAllowedMovement = 1.5f;
    //--Flag to avoid click penatly in zone. Used in zone scoreboards ellipses scroll
    protected bool m_clickAllowed = true;
    //--Flag to lock scrolling
    private bool m_canScroll = true;

    private bool m_movingIndexToSelectedPosition;
    private int m_targetMoveIndex;
    private Vector3 m_targetLockPosition;

    private Vector3 workPos;

    //--Initializer for child classes
    public virtual void Init() { }

    //--Setup some menu specific references
    protected void PreSetupController()
    {
        //--scController is a persistant singleton. We want a reference to it in all levels
        m_controller = FindObjectOfType<scController>();

        //--The menu controller is the thing that creates all menus and controls ui state. We want a ref to it
        m_globalMenuController = FindObjectOfType<scGlobalMenuController>();

        //--The UI audio is a singleton that will trigger UI audio
        m_uiAudio = FindObjectOfType<scUIAudio>();
    }

    /// <summary>
    /// This is the implementation of the scroller.
    /// </summary>
    protected void SetupController(scMenuItem[] _menuItemList, int _startIndex = -1)
    {
        // m_offSet is the shift between ring slots and list indices; it is set properly once
        // m_indexStartSelected is known.
        m_offSet = 0; // Hack to get things to work as they were... 
        //--Used in level select to select the current level upon entering after playing a level
        if (_startIndex == -1)
        {
            // With no start index, the last item starts selected.
            m_indexStartSelected = _menuItemList.Length - 1;
        }
        else
        {
            m_indexStartSelected = _startIndex;
        }

        //--The items on screen
        int arrayLength = (int)(360f / m_degreesBetweenZones);
        m_pointList = new scMenuPoint[arrayLength];
        //--Actual collection of scMenuItem used as the source of thruth when using input
        m_menuItemList = _menuItemList;

        //--positions the menu finally resolves to
        m_lockPositions = new Vector3[arrayLength];

        Vector3 middle = this.transform.position;

        // Both point indices start at the last point. The first point-assignment loop leaves that
        // point without an item, so it is free for the first wrap.
        m_topIndex = m_pointList.Length - 1;
        m_bottomIndex = m_pointList.Length - 1;

        m_menuItemTopIndex = 0;
        m_menuItemBottomIndex = m_bottomIndex - 1;

        //--The middle position of the scroller
        m_selectableIndex = 3;

        // Each point is placed at i * 45 degrees on a circle of radius 57.29578 (one radian in
        // degrees) around this object. It is then pushed outward along its direction by
        // m_radiusChanger, which is negative for level select and so pulls the points in.
        for (int i = 0; i < arrayLength; i++)
        {
            workPos.x = 0;
            workPos.y = 0;
            workPos.z = 0;

            scMenuPoint menuPointGo = m_globalMenuController.GetMenuPointFromPool();
            workPos.x = middle.x - (Mathf.Cos((((i * -m_degreesBetweenZones) - 90) + (m_degreesBetweenZones)) * Mathf.Deg2Rad)) * 57.29578f;
            workPos.z = middle.z - (Mathf.Sin((((i * -m_degreesBetweenZones) - 90) + (m_degreesBetweenZones)) * Mathf.Deg2Rad)) * 57.29578f;
            Vector3 dirVector = workPos - this.transform.position;
            dirVector.Normalize();

            workPos.x += (dirVector.x * m_radiusChanger);
            workPos.z += (dirVector.z * m_radiusChanger);

            menuPointGo.gameObject.transform.position = workPos;
            menuPointGo.Setup(this.gameObject);
       
            m_pointList[i] = menuPointGo;
            m_lockPositions[i] = workPos;
        }

        //--Instantiates and sets the menu items
        for (int i = 0; i < m_menuItemList.Length; i++)
        {
            m_menuItemList[i].SetMenuController(this);
            //--Yes, disable and lerp in. Otherwise it loks like shit
            m_menuItemList[i].Deactivate();
            //--Disable and bring back
        }

        // The offset shifts the list so the start item sits in ring slot 3, the middle slot. For
        // example, start index 5 gives an offset of -2, so slot 3 holds item 5.
        m_offSet = m_selectableIndex - m_indexStartSelected;

        m_menuItemTopIndex -= m_offSet;
        if (m_menuItemTopIndex < 0)
        {
            m_menuItemTopIndex = m_menuItemList.Length + m_menuItemTopIndex;
        }
        m_menuItemBottomIndex -= m_offSet;
        if (m_menuItemBottomIndex > m_menuItemList.Length - 1)
        {
            m_menuItemBottomIndex = m_menuItemBottomIndex - m_menuItemList.Length;
        }

        for (int i = 0; i < m_pointList.Length; i++)
        {
            //--Used to be unity bug in null gameobjects - no longer the case, changed to null check. 
            //--This is okay as we are clearing the points at lower depth. We want things (ordered by depth) to lerp into position and then enable after that.
            if (i < m_pointList.Length - 1)
            {
                // Slot i maps to list index i - offset, wrapped once. This assumes the list has at
                // least as many items as the offset, or the index stays out of range.
                int index = i - m_offSet;
                if (index < 0)
                {
                    index = m_menuItemList.Length + index;
                }
                if (index > m_menuItemList.Length - 1)
                {
                    index -= m_menuItemList.Length;
                }
                m_menuItemList[index].SetZonePoint(m_pointList[i]);
                m_menuItemList[index].Activate();
            }
        }

        m_camera = m_globalMenuController.LevelSelectCamera;
    }

    /// <summary>
    /// While held, input sets the speed. Once released, the scroll slows until |speed| &lt; 20 and
    /// then snaps. During a click-to-centre move, a fixed speed of 130 is applied until the target
    /// item is within 5 units (in z) of slot 3's position.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButton(0) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            //--Using ||| here to avoid heap allocation
            if (!m_disabled)
            {
                if (m_globalMenuController.CurrentMenuState == scGlobalMenuController.MenuState.LevelSelectScreen || m_globalMenuController.CurrentMenuState == scGlobalMenuController.MenuState.ZoneSelectScreen)
                {
                    HandleInput();
                }
            }
        }
        else if(!m_movingIndexToSelectedPosition)
        {
            // A release lets the next press count as a click again.
            m_clickAllowed = true;

            //--Reset lastFrameTouch flag
            //--We are using this flag to create delta's between frames for touch position
            //--So we want to reset this if we are not touching on screen
            if (m_lastFrameTouched)
            {
                m_lastFrameTouched = false;
            }
            

            if (!m_doLock)
            {
                //--Don't want to attept deacceleration incase things somehow get set to 0 before massive accel
                if (speed > -20f && speed < 20f)
                {
                    m_doLock = true;
                }
                else
                {
                    ApplyDeaccelerationToScroll();
                }
            }
        }
        else
        {
            scMenuItem targetMenuItem = m_menuItemList[m_targetMoveIndex];
            // Only z is compared, since slot 3's lock position is matched along the scroll axis.
            float distToLock = Mathf.Abs(targetMenuItem.transform.position.z - m_targetLockPosition.z);
            if (distToLock > 5f)
            {
                if (targetMenuItem.transform.position.z > m_targetLockPosition.z)
                {
                    speed = 130f;
                }
                else
                {
                    speed = -130f;
                }
            }
            else
            {
                m_doLock = true;
                m_movingIndexToSelectedPosition = false;
                speed = 0;
            }
        }
        if (m_doLock)
        {
            SnapToLockPositions();
        }
        //--Move the menu point in zero space
        for (int i = 0; i < m_pointList.Length; i++)
        {
            scMenuPoint tempObj = m_pointList[i];
            tempObj.setSpeed(speed);
        }

        // Runs every frame, after the points move, so items that passed the edge are recycled
        // right away.
        InfiniteScrollControl();
    }

    /// <summary>
    /// A new press resets the delta origin, unlocks the snap and stops point lerps. The speed is
    /// then built from the vertical delta, scaled to the screen height and the frame time, and
    /// clamped to ±maxSpeed.
    /// </summary>
    private void HandleInput()
    {
        if (!m_lastFrameTouched)
        {
            //--Use a vector 2 for maths
            m_lastTouchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            m_touchBeginPos = m_lastTouchPos;

            //--Set flags so we can lock into place
            m_positionsLocked = false;
            m_doLock = false;

            //--Stop lerps
            for (int i = 0; i < m_pointList.Length; i++)
            {
                scMenuPoint tempObj = m_pointList[i];
                tempObj.stopLerp();
            }
        }

        //--New position
        Vector2 newMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        //--Delta to last frame
        float delta = Mathf.RoundToInt(m_lastTouchPos.y) - Mathf.RoundToInt(newMousePosition.y);

        if (!m_canScroll)
        {          
            delta = 0f;
        }


        //--Used for distance rules, don't wnat to use global because we are in steps
        float deltaFromTouchBegin = Mathf.RoundToInt(m_touchBeginPos.y) - Mathf.RoundToInt(newMousePosition.y);

        //--Scale the delta, fixed for diff screen sizes
        speed = delta * (400f * (scController.TARGET_SCREEN_HEIGHT / Screen.height));

        speed *= scController.DeltaTime;

        //--Check if we have moved too far to do a level select
        if (Mathf.Abs(deltaFromTouchBegin) > m_touchAllowedMovement)
        {
            m_clickAllowed = false;
        }
        else
        {
            m_clickAllowed = true;
        }

        //--We are touching
        m_lastFrameTouched = true;

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            speed = 170f;
            // Arrow keys fire once per press, so the touch state is reset to keep the next frame
            // from reading a stale delta.
            m_lastFrameTouched = false;
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            speed = -170f;
            m_lastFrameTouched = false;
        }

        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }

        if (speed < -maxSpeed)
        {
            speed = -maxSpeed;
        }

        m_lastTouchPos = newMousePosition;
    }

    protected bool MenuItemIsInSelectableSlot(scMenuItem menuItem)
    {
        int pos;
        return MenuItemIsInSelectableSlot(menuItem, out pos);
    }

    /// <summary>
    /// Needed to select the middle menu item not the second one
    /// </summary>
    /// <param name="menuItem"></param>
    /// <param name="finalIndex"></param>
    /// <returns></returns>
    public bool MenuItemIsInSelectableSlot(scMenuItem menuItem, out int finalIndex)
    {
        finalIndex = -1;
        if (menuItem != null)
        {
            //--Find the real index
            int index = m_selectableIndex - m_offSet;
            if (index < 0)
            {
                index = m_menuItemList.Length + index;
            }
            if (index > m_menuItemList.Length - 1)
            {
                index -= m_menuItemList.Length;
            }
            //--If the real index equals the item, return true
            if (m_menuItemList[index] == menuItem)
            {
                finalIndex = index;
                return true;
            }
        }
        int i = 0;
        foreach (scMenuItem item in m_menuItemList)
        {
            if (item == menuItem)
            {
                finalIndex = i;
                break;
            }
            i++;
        }

        return false;
    }

    /// <summary>
    /// The index is wrapped into the list, as in MenuItemIsInSelectableSlot.
    /// </summary>
    protected scMenuItem GetMenuItemInSelectedSpot()
    {
        int index = ((m_selectableIndex - m_offSet) % m_menuItemList.Length + m_menuItemList.Length) % m_menuItemList.Length;
        return m_menuItemList[index];
    }

    /// <summary>
    /// Slows the speed toward zero by 400 units per second. The check in Update stops this once
    /// |speed| falls below 20, so it doesn't overshoot.
    /// </summary>
    private void ApplyDeaccelerationToScroll()
    {
        if (speed < 0)
        {
            speed += 400 * scController.DeltaTime;
        }
        else
        {
            speed -= 400 * scController.DeltaTime;
        }
    }

    /// <summary>
    /// Each point lerps to its nearest lock position, searched only within 1000 units. This runs
    /// only once per lock, because m_positionsLocked stays set until the next touch.
    /// </summary>
    private void SnapToLockPositions()
    {
        if (!m_positionsLocked)
        {
            for (int i = 0; i < m_pointList.Length; i++)
            {
                scMenuPoint temPoint = m_pointList[i];

                float closestDistance = 1000f;

                //--Set to current position because we want to dsable the location in work
                Vector3 closestLockPosition = temPoint.transform.position;

                //--Find the position to lock into
                for (int z = 0; z < m_lockPositions.Length; z++)
                {
                    Vector3 lockerPos = m_lockPositions[z];
                    float distance = Vector3.Distance(temPoint.transform.position, lockerPos);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestLockPosition = lockerPos;
                    }
                }
                //--Lerp into location
                temPoint.LerpToLock(closestLockPosition);
            }

            //--Disable 
            m_positionsLocked = true;
            speed = 0f;
        }
    }

    /// <summary>
    /// Replaces the updater - seemed faster to move array elements than deactivate/activate
    /// </summary>
    private void InfiniteScrollControl() // Designed to work with with 45 degree segments
    {
        bool shouldReturn = false;
        //--GC friendly looping
        for (int i = 0; i < m_menuItemList.Length; i++)
        {
            scMenuItem outOfBoundsZone = m_menuItemList[i];
            if (outOfBoundsZone.gameObject.activeInHierarchy)
            {
                //--Reached the end of scroll box 
                if (outOfBoundsZone.gameObject.transform.position.x < this.transform.position.x - 55f - m_radiusChanger)
                {
                    int index = -100;
                    for (int z = 0; z < m_pointList.Length; z++)
                    {
                        if (outOfBoundsZone.GetZonePoint() == m_pointList[z])
                        {
                            index = z;
                            updateZoneIndexsForWrap(outOfBoundsZone, index);
                            shouldReturn = true;
                            break;
                        }
                    }
                }
                if (shouldReturn)
                {
                    break;
                }
            }
        }
    }

    private void updateZoneIndexsForWrap(scMenuItem _zoneOutOfBounds, int _currentIndex)
    {
        _zoneOutOfBounds.Deactivate();
        _zoneOutOfBounds.SetZonePoint(null);

        // The z movement since the last frame gives the direction of the scroll. Moving in +z
        // shifts the visible window back by one item, moving in -z shifts it forward. Both ends
        // and the selectable index wrap.
        if (_zoneOutOfBounds.GetLastFramePos().z < _zoneOutOfBounds.gameObject.transform.position.z)
        {
            m_menuItemTopIndex--;
            if (m_menuItemTopIndex < 0)
            {
                m_menuItemTopIndex = m_menuItemList.Length - 1;
            }
            m_menuItemBottomIndex--;
            if (m_menuItemBottomIndex < 0)
            {
                m_menuItemBottomIndex = m_menuItemList.Length - 1;
            }
            scMenuItem topZone = m_menuItemList[m_menuItemTopIndex];
            topZone.Activate();
            topZone.SetZonePoint(m_pointList[m_bottomIndex]);
            UpdateIndexFromBottom(_currentIndex);

            m_selectableIndex -= 1;
            if (m_selectableIndex < 0)
            {
                m_selectableIndex = m_menuItemList.Length - 1;
            }
        }
        else
        {
            m_menuItemBottomIndex++;
            if (m_menuItemBottomIndex > m_menuItemList.Length - 1)
            {
                m_menuItemBottomIndex = 0;
            }
            m_menuItemTopIndex++;
            if (m_menuItemTopIndex > m_menuItemList.Length - 1)
            {
                m_menuItemTopIndex = 0;
            }
            //--Heaps goes straight through due to pass by ref, just need to do a set on the index
            scMenuItem bottomZone = m_menuItemList[m_menuItemBottomIndex];
            bottomZone.Activate();
            bottomZone.SetZonePoint(m_pointList[m_topIndex]);
            UpdateIndexFromTop(_currentIndex);

            m_selectableIndex += 1;
            if (m_selectableIndex > m_menuItemList.Length - 1)
            {
                m_selectableIndex = 0;
            }
        }
    }

    /// <summary>
    /// The target is ring slot 3, the middle slot; Update drives the scroll until the item reaches
    /// it.
    /// </summary>
    protected void MoveIndexToSelectedPosition(int index)
    {
        m_movingIndexToSelectedPosition = true;
        m_targetMoveIndex = index;
        m_targetLockPosition = m_lockPositions[3];
    }

    private void UpdateIndexFromBottom(int _currentIndex)
    {
        m_topIndex -= 1;
        if (m_topIndex < 0)
        {
            m_topIndex = m_pointList.Length - 1;
        }
        m_bottomIndex = _currentIndex;
    }

    private void UpdateIndexFromTop(int _currentIndex)
    {
        m_bottomIndex += 1;
        if (m_bottomIndex > m_pointList.Length - 1)
        {
            m_bottomIndex = 0;
        }
        m_topIndex = _currentIndex;
    }

    /// <summary>
    /// Returns all items and points to their pools and empties both arrays. Update would then touch
    /// empty arrays, so the controller is disabled too.
    /// </summary>
    public void DestroyMenu()
    {
        for (int i = 0; i < m_menuItemList.Length; i++)
        {
            scMenuItem menuItem = m_menuItemList[i];
            m_globalMenuController.AddToPool(menuItem, menuItem.PrefabName);
        }
        m_menuItemList = new scMenuItem[0];

        for (int i = 0; i < m_pointList.Length; i++)
        {
            scMenuPoint menuPoint = m_pointList[i];
            m_globalMenuController.AddMenuPointToPool(menuPoint);
        }

        m_pointList = new scMenuPoint[0];
        enabled = false;
    }

    public void BackButtonClicked()
    {
        BackButtonClickedImplementation();
    }

    /// <summary>
    /// Called when any item in the menu is clicked
    /// </summary>
    protected virtual void Clicked(bool playSound = true)
    {
        if (playSound)
        {
            if(m_uiAudio != null)
            {
                m_uiAudio.PlayButtonClicked();
            }
        }

        for (int i = 0; i < m_pointList.Length; i++)
        {
            scMenuPoint temPoint = m_pointList[i];
            temPoint.setSpeed(0);
        }

        //--Set flags so we lock into position
        m_doLock = true;

        m_disabled = true;
    }

    protected virtual void BackButtonClickedImplementation()
    {
    }

    public void LockScrolling()
    {
        m_canScroll = false;
    }

    public void UnlockScrolling()
    {
        m_canScroll = true;
    }
}
