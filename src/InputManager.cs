/*
 * Turns touches into pointer events on scene objects and into pinch and pan gestures. Each frame
 * InputManager raycasts every touch, sorts the hits by z and hands them to an InputTracker kept
 * per finger id. The tracker sends down, in, move, out, up, click and up-outside calls to the
 * MouseListener components that were hit. A single moving touch, or two touches whose first one
 * moves, cancels every tracker and feeds the pan or pinch handlers instead; those fingers are
 * listed so they start no new tracker until lifted. A tracker that nothing refreshed during a
 * frame is ended and dropped at the end of that frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Follows one finger from press to release: start holds the listeners pressed, current holds those
/// under the finger at the last update, and outList holds those the finger has left.
/// </summary>
internal class InputTracker
{
	private List<MouseListener> start;
	private List<MouseListener> current;
	private List<MouseListener> outList;
	private bool canceled;

	public InputTracker(RaycastHit[] hits)
	{
		start = new List<MouseListener>();
		// current stays empty here, so on the first update every listener still hit receives
		// mouseIn rather than mouseMove.
		current = new List<MouseListener>();
		outList = new List<MouseListener>();
		// Hits arrive sorted by ascending z; each listener gets mouseDown in that order until one
		// has blocked set, and listeners after it are not told.
		foreach(RaycastHit hit in hits)
		{
            GameObject obj = hit.collider.gameObject;
			MouseListener listener = obj.GetComponent<MouseListener>();
			if(listener != null)
			{
				start.Add(listener);
				listener.mouseDown(hit.point);
				if(listener.blocked)
					break;
			}
		}
		dirty = true;
	}

	public void  update(RaycastHit[] hits)
	{
		if(canceled)
			return;

		// Uses the same blocked cutoff as the constructor; a listener hit through several
		// colliders keeps the last of those hits.
		Dictionary<MouseListener, RaycastHit> dict = new Dictionary<MouseListener, RaycastHit>();
		
        foreach (RaycastHit hit in hits)
		{
			GameObject obj = hit.collider.gameObject;
			MouseListener listener = obj.GetComponent<MouseListener>();
			if(listener != null)
			{
				dict[listener] = hit;
				if(listener.blocked)
					break;
			}
		}
		
		// A listener the finger has left gets mouseOut, is remembered once for mouseUpOutSide and
		// loses its click by leaving start.
		foreach(MouseListener listener in current)
		{
			if(!dict.ContainsKey(listener))
			{
				listener.mouseOut();
				if(!outList.Contains(listener))
					outList.Add(listener);

				if(start.Exists(delegate(MouseListener obj){ return obj == listener; }))
					start.Remove(listener);
			}
		}
		
		foreach(KeyValuePair<MouseListener, RaycastHit> pair in dict)
		{
			MouseListener listener = pair.Key;
			if(!current.Exists(delegate(MouseListener obj){ return obj == listener; }))
			{
				listener.mouseIn();
			}
			else
			{
				listener.mouseMove(pair.Value.point);
			}
		}
		
		// Rebuilt from this frame's hits; setting dirty keeps the manager from ending this tracker
		// at the end of the frame.
		current = new List<MouseListener>(dict.Keys);
		dirty = true;
	}

	/// <summary>
	/// After cancel, update and end return at once, so the listeners get cancel instead of up and
	/// click.
	/// </summary>
	public void  cancel()
	{
		if(canceled)
			return;
		// Set before the loop, so a tracker with no current listeners is canceled too.
		canceled = true;
		foreach(MouseListener ml in current)
		{
			ml.cancel();
            Debug.Log("m Cancel");
		}
	}

	/// <summary>
	/// Release order: mouseUp to listeners still under the finger, mouseClick to pressed listeners
	/// the finger never left, then mouseUpOutSide to each listener it left.
	/// </summary>
	public void  end()
	{
		if(canceled)
			return;
		foreach(MouseListener ml in current)
		{
			ml.mouseUp();
		}
		
		foreach(MouseListener ml in start)
		{
			if(start.Exists(delegate(MouseListener obj){ return obj == ml; }))
			{
				ml.mouseClick();
			}
		}
		
		foreach(MouseListener ml in outList)
		{
			ml.mouseUpOutSide();
		}
	}

	/// <summary>
	/// InputManager clears this at the start of each frame, and the constructor and update set it;
	/// a tracker still false afterwards is ended and removed.
	/// </summary>
	public bool  dirty{set; get; }
}

public class InputManager : Singleton<InputManager>
{
	public delegate void  PinchEvent(float diffDistance);
	private Dictionary<int, InputTracker> trackers = new Dictionary<int, InputTracker>();
	public delegate void  PanEvent(Vector2 diffDistance);
	public delegate void  StopPanEvent();
    private int numFrame;
    private bool _everPan;
	public List<PinchEvent> eventPinch = new List<PinchEvent>();
	public List<StopPanEvent> stopPanEvent = new List<StopPanEvent>();
	public List<PanEvent> eventPan = new List<PanEvent>();
	/// <summary>
	/// Finger ids taken over by a pan or pinch; an id is removed only when that finger reports
	/// Ended or Canceled.
	/// </summary>
	public List<int> canceledFingerID = new List<int>();
    public bool panEnabled = true;
	/// <summary>
	/// Replacing the list drops every registered pinch handler.
	/// </summary>
	public void  resetEventPinch()
	{
		eventPinch = new List<PinchEvent>();
	}
	
	public void  resetEventPan()
	{
		eventPan = new List<PanEvent>();
	    stopPanEvent = new List<StopPanEvent>();
	}

    /// <summary>
    /// Orders hits by the world z of the collider's transform, smaller first: z 1 comes before z 5,
    /// and equal z compares as 0.
    /// </summary>
    static int layerSorter(RaycastHit hitA, RaycastHit hitB)
    {
		float a = hitA.collider.transform.position.z;
		float b = hitB.collider.transform.position.z;
		if (a < b)
			return -1;
		if (a > b)
			return 1;
		return 0;
    }

	void  Update()
	{
        numFrame++;
        foreach (KeyValuePair<int, InputTracker> pair in trackers)
        {
            pair.Value.dirty = false;
        }
        RaycastHit[] hits = null;

		// A canceled finger that still has a tracker reaches update, which returns early without
		// setting dirty, so that tracker is ended and removed this frame; after that the finger is
		// skipped here.
		foreach(Touch t in Input.touches)
		{
			// A canceled finger whose tracker has ended gets no new one until it ends (see below).
			if(!trackers.ContainsKey(t.fingerId) && canceledFingerID.Contains(t.fingerId))
				continue;
			hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(t.position));
            Array.Sort(hits, layerSorter);
			if(!trackers.ContainsKey(t.fingerId))
			{
				trackers[t.fingerId] = new InputTracker(hits);
			}
			else
			{
				trackers[t.fingerId].update(hits);
			}
		}

		// Two touches with the first one moving count as a pinch: both fingers are marked canceled
		// and every tracker is canceled, so no press becomes a click.
		if (Input.touchCount == 2 && Input.GetTouch(0).phase == TouchPhase.Moved) 
		{
			for(int i=0; i<2; i++)
			{
				if(!canceledFingerID.Exists(delegate(int obj){ return obj == Input.touches[i].fingerId; }))
					canceledFingerID.Add(Input.touches[i].fingerId);
			}
			foreach(KeyValuePair<int, InputTracker> pair in trackers)
			{
				pair.Value.cancel();
			}

			// The earlier distance is rebuilt from the positions minus deltaPosition; the handlers
			// get the change, positive when the fingers move apart.
			float prevDist = (Input.touches[0].position-Input.touches[0].deltaPosition-(Input.touches[1].position-Input.touches[1].deltaPosition)).magnitude;
			float nowDist = (Input.touches[0].position-Input.touches[1].position).magnitude;
			foreach(PinchEvent evt in eventPinch)
			{
				// Fingers 100 px apart last frame and 120 px now give +20; moving closer gives a
				// negative value.
				evt(nowDist-prevDist);
			}	
		} 
        else if (panEnabled && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
			// One moving touch pans when panEnabled is set; handlers get the negated delta, so a
			// drag of (10, 0) sends (-10, 0).
			if(!canceledFingerID.Exists(delegate(int obj){ return obj == Input.touches[0].fingerId; }))
				canceledFingerID.Add(Input.touches[0].fingerId);

			foreach(KeyValuePair<int, InputTracker> pair in trackers)
			{
				pair.Value.cancel();
			}

            foreach (PanEvent evt in eventPan)
            {
                // _everPan is set only when at least one pan handler exists, and it gates
                // stopPanEvent below.
                _everPan = true;
                evt(-Input.touches[0].deltaPosition);
            }
		} 
		else 
		{
			// With no gesture, a canceled finger is forgotten once it ends; other fingers are
			// raycast and passed to their trackers.
			foreach(Touch t in Input.touches)
			{
				if(canceledFingerID.Exists(delegate(int obj){ return obj == t.fingerId; }))
				{
					if(t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
						canceledFingerID.Remove(t.fingerId);
				}
				else
				{
					hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(t.position));
                    Array.Sort(hits, layerSorter);
					if(!trackers.ContainsKey(t.fingerId))
					{
						trackers[t.fingerId] = new InputTracker(hits);
					}
					else
					{
						trackers[t.fingerId].update(hits);
					}
				}
			}
		}
        // Ended trackers are collected first because the dictionary cannot be changed while it is
        // being enumerated.
        List<int> removeKeys = new List<int>();
		foreach(KeyValuePair<int, InputTracker> pair in trackers)
		{
			if(pair.Value.dirty == false)
			{
				pair.Value.end();
                removeKeys.Add(pair.Key);
			}
		}
        foreach (int key in removeKeys)
        {
            trackers.Remove(key);
        }

        // Fires stopPanEvent once after a pan, when no finger is down and no tracker remains.
        if (_everPan && trackers.Count == 0 && Input.touchCount == 0)
        {
            _everPan = false;
			foreach (StopPanEvent evt in stopPanEvent)
            {
                evt();
            }		
        }
	}

    public void forceEverPanForDebugg()
    {
    }
}
