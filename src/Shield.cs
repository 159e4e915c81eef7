/*
 * Turns the player's shield about z from the right stick on every physics step. While any
 * satellites are tethered, it also fires a beam toward forwardTarg. Satellite adds entries to
 * lockedOn and removes them, and the count sets the beam's width and damage. A single SwitchMats
 * coroutine flickers the beam's material while the list is non-empty. When it empties, the
 * coroutine stops, the line hides and the flags reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Shield : MonoBehaviour {

    public Vector3 tempVector2;
    public Vector3 inputRotation2;
    public float targetAngle;
    public Quaternion rotation;
    public float speed = 1f;
    public string axisName1 = "RStickX";
    public string axisName2 = "RStickY";
    public LineRenderer lineR;
    public Material playerLineMat;
    public CircleCollider2D cCollider;
    public Transform forwardTarg;
    public float hMod;
    bool active;
    public List<GameObject> lockedOn = new List<GameObject>();
    public Material[] mats;
    public float dps;
    public RaycastHit2D hit;
    bool switchStart = false;
	// Use this for initialization
	void Start () {
        cCollider = GetComponent<CircleCollider2D>();
        lineR = GetComponent<LineRenderer>();
        lineR.SetWidth(0.2f, 0.2f);
        lineR.renderer.material = playerLineMat;
        lineR.SetVertexCount(2);
        
	}
	
	void FixedUpdate () {
        //handles a rotation of the player shield based on the input vector of the right stick on the controller
        tempVector2 = new Vector3(Input.GetAxis(axisName1),Input.GetAxis(axisName2), 0);
        inputRotation2 = tempVector2;
		tempVector2.Normalize();
        // Atan2 gives -180..180 degrees; stick (0,1) gives 90, so z becomes -90. A centered stick
        // gives Atan2(0,0) = 0.
        targetAngle = Mathf.Atan2(tempVector2.y, tempVector2.x) * Mathf.Rad2Deg;
        this.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -targetAngle));



        if(lockedOn.Count > 0)
        {
            active = true;
            // With 3 tethers the width is 0.6 and an asteroid loses 9 hp per physics step.
            dps = lockedOn.Count;
            lineR.SetWidth(0.2f * dps, 0.2f * dps);
            lineR.SetPosition(0, cCollider.bounds.center);
            lineR.SetPosition(1, forwardTarg.position);

            // switchStart allows one SwitchMats per active stretch; the else branch resets it.
            if(!switchStart)
            {
                StartCoroutine("SwitchMats");
                switchStart = true;

            }

            hit = Physics2D.Linecast(transform.position ,forwardTarg.position);
            Physics2D.raycastsStartInColliders = false;
            Debug.DrawLine(transform.position, forwardTarg.position);
            if (hit.collider != null)
            {
                //check tag of object to see if it should destory, effect, etc.
                if (hit.collider.tag == "Asteroid")
                {
                    Asteroids ast = hit.collider.GetComponent<Asteroids>();
                    ast.hp -= (dps * 3);
                }

                if(hit.collider.tag == "Mothership")
                {
                    // An upward impulse of (0,2) is applied on every physics step the beam touches
                    // the ship.
                    hit.collider.rigidbody2D.AddForce(new Vector2(0, 1) * 2, ForceMode2D.Impulse);
                }
            }

        }
        else
        {
            // The string name matches the StartCoroutine call; ending the loop also relies on
            // active going false.
            StopCoroutine("SwitchMats");
            lineR.enabled = false;
            switchStart = false;
            active = false;
           
        }

        
	}
    

    IEnumerator SwitchMats()
    {
        while(active)
        {
            lineR.enabled = true;
            // The else branch disables the line, so it is re-enabled each frame; the material is
            // picked from the renderer's own array.
            lineR.renderer.material = lineR.renderer.materials[Random.Range(0, lineR.renderer.materials.Length)];
            yield return new WaitForEndOfFrame();
        }
    }

	
}
