/*
 * Turns finger movement over the strings into string-crossed events. Update polls the touch list
 * every frame and keeps the indexes whose world y lies inside the band the strings cover. After
 * StartDetecting, a main coroutine starts one tracking coroutine per touch index it sees. Each one
 * compares the finger's y with its y in the previous frame and reports every string whose band
 * that step overlaps, skipping strings it was already on a frame before. StopDetecting ends all
 * coroutines and forgets tracked touches. SetupStrings must run before StartDetecting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class StringsTouchDetector : MonoBehaviour
{
    public delegate void OnStringTouched(GuitarString touchedString,int stringIndex);
    public event OnStringTouched OnStringTouchedDelegate = null;

    public Camera targetCamera = null;

    /// <summary>
    /// Indexes into Input's touch list, not finger ids, rebuilt every frame by
    /// ComputeCurrentTouches.
    /// </summary>
    private List<int> currentTouchesIndex = new List<int>();
    private List<Coroutine> currentTouchesRoutines = new List<Coroutine>();
    /// <summary>
    /// Touch indexes that already have a tracking coroutine; entries stay until StopDetecting, so a
    /// returning index reuses its coroutine.
    /// </summary>
    private List<int> currentTrackingTouches = new List<int>();

    public GuitarString[] guitarStrings { get; private set; }
    private RectTransform[] _stringRects = null;

    private Coroutine _routine = null;

    public bool hasTouch = false;

    /// <summary>
    /// Vertical band in world y, with x as the lower and y as the upper bound, outside which
    /// touches are ignored; computed when Routine starts.
    /// </summary>
    private Vector2 _limit;

    struct StringCoordinate
    {
        public Vector3 position;
        public Rect rect;
    }


    public void SetupStrings(GuitarString[] guitarStrings)
    {
        this.guitarStrings = guitarStrings;

        _stringRects = guitarStrings.Select(c => c.GetComponent<RectTransform>()).ToArray();
    }

    public void StartDetecting()
    {
        // The guard keeps a second call from starting a second main routine.
        if (_routine == null)
        {
            _routine = StartCoroutine(Routine());
        }
    }

    public void StopDetecting()
    {
        if( _routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;

            foreach (Coroutine curRoutine in currentTouchesRoutines)
            {
                StopCoroutine(curRoutine);
            }
            currentTouchesRoutines.Clear();
            currentTrackingTouches.Clear();
        }
    }

    void Update()
    {
        hasTouch = ComputeCurrentTouches();
    }

    private IEnumerator Routine()
    {
        // String positions and rects are read once here and reused for the whole session.
        StringCoordinate[] stringCoordinates = _stringRects.Select(c => new StringCoordinate() { position = c.position, rect = c.rect }).ToArray();
        // Every string uses the first string's height; for example, strings at y 1, 2 and 3 with
        // height 0.4 give a band from 0.8 to 3.2.
        float halfHeight = stringCoordinates[0].rect.height * 0.5f;
        float yMin = stringCoordinates.Min(c=> c.position.y);
        float yMax = stringCoordinates.Max(c => c.position.y);
        _limit = new Vector2(yMin - halfHeight, yMax + halfHeight);

        // wait for untouch
        yield return new WaitUntil(() => hasTouch == false);

        while (true)
        {
            // Waiting for no touch first means a finger already down at start is not tracked;
            // after that, every frame with a touch checks for new indexes.
            yield return new WaitUntil(() => hasTouch);

            List<int> tmpTouches = currentTouchesIndex.ToList();
            foreach (var touchIndex in tmpTouches)
            {
                if ( currentTrackingTouches.Contains(touchIndex) == false)
                {
                    currentTrackingTouches.Add(touchIndex);
                    currentTouchesRoutines.Add(StartCoroutine(RoutineForTouchIndex(touchIndex, stringCoordinates)));
                }
            }
        }
    }

    private IEnumerator RoutineForTouchIndex(int touchIndex, StringCoordinate[] stringCoordinates)
    {
        Vector2 previousTouchInWorld = TouchInWorld(targetCamera, touchIndex);

        while (true)
        {
            // Tracks the touch until it leaves, then waits for the same index to return and
            // restarts from the new position, so the jump between lifting and returning is not
            // read as a sweep.
            yield return TouchingRoutine(touchIndex, previousTouchInWorld, stringCoordinates);

            yield return new WaitUntil(() => currentTouchesIndex.Contains(touchIndex));

            previousTouchInWorld = TouchInWorld(targetCamera, touchIndex);
        }
    }

    private IEnumerator TouchingRoutine(int touchIndex, Vector2 previousTouchInWorld,StringCoordinate[] stringCoordinates)
    {
        List<int> indexes = new List<int>();
        List<int> previousIndexes = new List<int>();

        while (currentTouchesIndex.Contains(touchIndex))
        {
            Vector2 touchInWorld = TouchInWorld(targetCamera, touchIndex);
            indexes.Clear();
            FindIndexOfMatchingRec(stringCoordinates, touchInWorld, previousTouchInWorld, indexes);

            foreach (int index in indexes)
            {
                // A string reported in the previous frame is not reported again, so a finger
                // resting on a string fires only once.
                if (previousIndexes.Contains(index) == false
                    && OnStringTouchedDelegate != null)
                {
                    OnStringTouchedDelegate(guitarStrings[index], index);
                }
            }

            previousIndexes.Clear();
            previousIndexes.AddRange( indexes );
            // The next frame measures from here, so each step covers only that frame's movement.
            previousTouchInWorld = touchInWorld;

            yield return null;
        }
    }

    private bool ComputeCurrentTouches()
    {
        currentTouchesIndex.Clear();
        // Starts with every touch index, then drops those outside the band.
        int touchCount = Input.touchCount;
        for (int index = 0; index < touchCount; ++index)
        {
            currentTouchesIndex.Add(index);
        }

        int currentTouchesIndexCount = currentTouchesIndex.Count;
        for (int index = 0; index < currentTouchesIndexCount; ++index)
        {
            Vector2 touchInWorld = TouchInWorld(targetCamera, index);
            if (touchInWorld.y < _limit.x || touchInWorld.y > _limit.y)
            {
                // Remove works by value, and the value is the touch index itself.
                currentTouchesIndex.Remove(index);
            }
        }
        return currentTouchesIndex.Count > 0 ;
    }


    private static Vector2 TouchInWorld(Camera camera, int touchIndex)
    {
        Vector2 touchPosition = Input.GetTouch(touchIndex).position;
        // Converts to world coordinates through the camera; the callers use only the y value.
        return camera.ScreenToWorldPoint(touchPosition);
    }

    /// <summary>
    /// Only y matters: a string counts as crossed when the segment from the last y to the current y
    /// overlaps its band of y plus or minus half the height. For example, last 1.0 and current 0.4
    /// against a string at 0.7 with half height 0.05 give the band 0.65 to 0.75, which lies inside
    /// the segment, so the string is added.
    /// </summary>
    private static void FindIndexOfMatchingRec(StringCoordinate[] stringCoordinates,Vector2 position, Vector2 lastPosition, List<int> crossedIndexes)
    {
        float positionY = position.y;
        float lastPositionY = lastPosition.y;
        float halfHeight = stringCoordinates[0].rect.height * 0.5f;

        int i = 0;
        Action addIfCrossed = () =>
        {
            float recY = stringCoordinates[i].position.y;
            float recMax = recY + halfHeight;
            float recMin = recY - halfHeight;

            if (RangesOverlap(lastPositionY, positionY, recMin, recMax))
            {
                crossedIndexes.Add(i);
            }
        };

        // Moving down or standing still walks ascending indexes and moving up walks descending
        // ones, so the order of the added indexes, and of the events, depends on the direction.
        if (positionY <= lastPositionY)
        {
            for (i = 0; i < stringCoordinates.Length; i++)
            {
                addIfCrossed();
            }
        }
        else
        {
            for (i = stringCoordinates.Length - 1; i >= 0; i--)
            {
                addIfCrossed();
            }
        }
    }

    private static bool RangeContainsValue(float start, float end, float value)
    {
        // Accepts the range in either order, so downward segments work too.
        return (value >= start && value <= end) || (value <= start && value >= end);
    }

    private static bool RangesOverlap(float start1, float end1, float start2, float end2)
    {
        // The first two checks catch a band edge inside the segment; the third catches a segment
        // lying wholly inside the band, such as a finger moving from 0.71 to 0.72 within the band
        // 0.65 to 0.75.
        return RangeContainsValue(start1, end1, start2) ||
               RangeContainsValue(start1, end1, end2) ||
               RangeContainsValue(start2, end2, start1);
    }
}
