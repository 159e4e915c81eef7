/*
 * Each satellite adds itself to SpawnManager's shared static list on Awake, draws a random active
 * entry from that list as its target, and draws a line from its own collider center to the
 * target's. In Fire state a linecast toward the target runs every frame. If it meets a Player
 * collider, the line switches to that player, the satellite joins the player's Shield.lockedOn
 * list, and a coroutine ends the tether after tetherTime and returns the satellite to Target
 * state. Once x reaches -10, the object is recycled, leaves the last player's list and lowers the
 * spawn count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Satellite : MonoBehaviour {

    public Transform satPos;
    public LineRenderer lineR;
    public Material lineMat;
    public enum SatState{Target, Fire, Player}
    public GameObject curTarg;
    public GameObject curSat;
    /// <summary>
    /// Shield of the player last tethered; SwitchState clears it, and recycling uses it to leave
    /// that player's lockedOn list.
    /// </summary>
    public Shield lastPlayer;
    public CircleCollider2D cCollider;
    public SatState sState;
    public GameObject playerRef;
    public GameObject playerRefTwo;
    //time for a tether connection to be maintained. 
    public float tetherTime;

	// Use this for initialization
	void Awake () {
        lineR = GetComponent<LineRenderer>();
        cCollider = GetComponent<CircleCollider2D>();
        lineR.SetWidth(0.2f, 0.2f);
        lineR.SetVertexCount(2);
        // The list is shared by every satellite, so this entry makes the satellite a possible
        // target for all of them, itself included.
        SpawnManager.activeSats.Add(gameObject);
        sState = SatState.Target;
        satPos = gameObject.transform;
        playerRef = GameObject.FindWithTag("Player");
        
	}
	
	// Update is called once per frame
	void Update () {
        //state machine for the satellites
        switch(sState)
        {
            case SatState.Target:
                if (curTarg == null)
                {
                    //allow it to search for a new satellite
                    Target();
                }
                break;
            case SatState.Player:
                // Once the tethered target is a player, the state moves straight back to Fire, so
                // the line keeps drawing while SwitchState counts down.
                if (curTarg.tag == "Player")
                {
                    sState = SatState.Fire;
                }
                break;


            case SatState.Fire:
                
                // A pooled or own target is drawn anew.
                if(!curTarg.activeSelf || curTarg == gameObject) Target();
                    // FireActive runs on every Fire frame, whether or not a new target was drawn
                    // first.
                    FireActive();
                
                break;

        }
        // Decrementing numSats here lets SpawnManager.SpawnSat spawn a replacement, since it
        // compares numSats with maxSats.
        if(satPos.position.x <= -10f)
        {
            gameObject.Recycle();
            if(lastPlayer != null) lastPlayer.lockedOn.Remove(gameObject);
            SpawnManager.instance.numSats--;
        }
    }

    void Target()
    {
        //look for a satellite to target and fire at
        int randSat = Random.Range(0, SpawnManager.activeSats.Count);
        GameObject newTarg = SpawnManager.activeSats[randSat];
        if(newTarg != null && newTarg.activeSelf)
        {
            curTarg = newTarg;
            sState = SatState.Fire;
        }
        else
        {
            // A null or pooled entry leads to another random draw.
            Target();
        }
       
    }

    void TargetPlayer(GameObject player)
    {
        curTarg = player;
        lastPlayer = curTarg.GetComponent<Shield>();
        // On later frames the linecast keeps hitting the same player. This check stops duplicate
        // entries and extra SwitchState coroutines, so only the first hit starts the tether timer.
        if(!lastPlayer.lockedOn.Contains(gameObject))
        {
            lastPlayer.lockedOn.Add(gameObject);
            StartCoroutine("SwitchState");
        }
        
    }

    IEnumerator SwitchState()
    {
        yield return new WaitForSeconds(tetherTime);
        // The entry may already be gone if the satellite was recycled during the wait.
        if(lastPlayer != null && lastPlayer.lockedOn.Contains(gameObject))
        {
            lastPlayer.lockedOn.Remove(gameObject);
            lastPlayer = null;

        }
          // This reset runs even when nothing was removed, so the next Update draws a new random
          // target.
          curTarg = null;
            lineR.enabled = false;
            sState = SatState.Target;
        

    }
    void FireActive()
    {
        lineR.enabled = true;
        LineCheck();

        // Both branches set the same endpoints, so any target must carry a CircleCollider2D.
        if (curTarg != null && curTarg.tag == "Player")
        {
            lineR.SetPosition(0, cCollider.bounds.center);
            lineR.SetPosition(1, curTarg.GetComponent<CircleCollider2D>().bounds.center);
        }
        else if (curTarg != null && curTarg.tag != "Player")
        {
            lineR.SetPosition(0, cCollider.bounds.center);
            lineR.SetPosition(1, curTarg.GetComponent<CircleCollider2D>().bounds.center);
        }
        
    }

    void LineCheck()
    {
        //perform raycast to see if there is a player between the satellite and the target
        RaycastHit2D hit = Physics2D.Linecast(new Vector2(satPos.position.x, satPos.position.y), new Vector2(curTarg.transform.position.x, curTarg.transform.position.y));
        // This global Physics2D setting is set after the linecast. It affects later queries, which
        // then skip a collider that contains their start point.
        Physics2D.raycastsStartInColliders = false;
        Debug.DrawLine(new Vector2(satPos.position.x, satPos.position.y), new Vector2(curTarg.transform.position.x, curTarg.transform.position.y));
        // Only a Player-tagged collider changes the target; a hit on anything else leaves the
        // tether as it is.
        if(hit.collider != null && hit.collider.tag == "Player")
        {
            
            TargetPlayer(hit.collider.gameObject);
            sState = SatState.Player;
        }
    
    }
    
}
