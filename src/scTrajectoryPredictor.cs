using UnityEngine;
using System.Collections.Generic;

using LorriMex.Core;

/// <summary>
/// The fun for the trajectory powerup
/// </summary>
public class scTrajectoryPredictor : MonoBehaviour
{
    /// <summary>
    /// Reference to gravity movement script
    /// </summary>
    private scGravityMovement gravityMovement;

    /// <summary>
    /// Are we actively predicting a trajectory
    /// </summary>
    private bool isPredicting;

    /// <summary>
    /// Predicted world sapce position
    /// </summary>
    private Vector3 predictedPosition;

    /// <summary>
    /// Reference to the line renderer component
    /// </summary>
    private LineRenderer lineRenderer;

    /// <summary>
    /// List of travel points 
    /// </summary>
    private List<Vector3> travelPoints = new List<Vector3>();

    /// <summary>
    /// Reference to the singleton controller
    /// </summary>
    private scController m_controller;

    /// <summary>
    /// Max distance a trajectory can get in number of steps
    /// </summary>
    private int maxDistance = 75;

    /// <summary>
    /// Max distance a super trajectory can get in number of steps
    /// </summary>
    private int superTrajectoryPowerupMaxDistance = 150;

    /// <summary>
    /// Reference for the trajectory animator
    /// </summary>
    public Animator m_trajectorAnimator;

    private void Start()
    {
        //Get Components
        gravityMovement = GetComponent<scGravityMovement>();
        // A separate scGravityMovement serves as a simulator. It is set up, then disabled, and
        // only stepped by hand in predictTrajectory.
        gravityMovement.setUp();

        m_controller = FindObjectOfType<scController>();
        if(m_controller == null)
        {
            Debug.LogError("ERROR: scController is null in " + typeof(scTrajectoryPredictor).ToString(), gameObject);
        }

        //Settup Grav movement script
        gravityMovement.disableGravityMovement();

        lineRenderer = GetComponent<LineRenderer>();

        //Settup line renderer
        lineRenderer.transform.position = transform.position;
        // Width tapers from 0.8 at the start of the line to 0.3 at its end.
        lineRenderer.SetWidth(0.8f, 0.3f);
        lineRenderer.enabled = false;


        //Load material
        lineRenderer.material = (Material)Resources.Load("MAT_Trajectory");

        //Get the rocket speed
        GameObject rocket = GameObject.FindGameObjectWithTag("Rocket");
        // Rocket speed is copied once here, so later changes to it are not picked up. A
        // "Rocket"-tagged object must exist at Start.
        gravityMovement.speed = rocket.GetComponent<scGravityMovement>().speed;
    }

    /// <summary>
    /// Predict the trajectory path
    /// </summary>
    /// <param name="gravityObject">The object to attach to</param>
    public void predictTrajectory(scRocket gravityObject)
    {

        // A path is computed once per prediction. updateTrajectory and clearTracjector clear the
        // flag so the next call recomputes.
        if (!isPredicting)
        {
            travelPoints.Clear();
            isPredicting = true;

            if (!m_trajectorAnimator.enabled)
                m_trajectorAnimator.enabled = true;

            if (gravityMovement != null)
            {
                // Seed the simulator with the rocket's current angle, with the z rotation negated,
                // and its current position.
                gravityMovement.setAngle(-gravityObject.transform.eulerAngles.z);
                gravityMovement.setLogicalPosition(gravityObject.transform.position);
                gravityMovement.setLastPos( gravityObject.transform.position);
                gravityMovement.setIgnoreAsteroid(gravityObject.getAttachedAsteroid());

                //See if super trajectory activation defines strjectory prediction length
                int maxPredictionLength = (m_controller.SuperTrajectoryPredictorActivated) ? superTrajectoryPowerupMaxDistance : maxDistance;

                //Render line
                lineRenderer.SetVertexCount(maxPredictionLength);

                // The vertex count is first set to the maximum, then trimmed to the number of
                // points actually written.
                int index = 0;
                for(int w = 0; w < maxPredictionLength; w ++)
                {
                    // Each step advances by Time.fixedDeltaTime. At 0.02 s, 75 steps look 1.5 s
                    // ahead and 150 steps look 3 s ahead.
                    bool reachedDestination = gravityMovement.frameMovemet(Time.fixedDeltaTime);
                    if (!reachedDestination)
                    {
                        predictedPosition = gravityMovement.getLogicalPosition();
                        lineRenderer.SetPosition(w, predictedPosition);
                        index++;
                    }
                    else
                    {
                        // Stop when a destination is reached. The step that reaches it adds no
                        // point.
                        break;
                    }
                }
                lineRenderer.SetVertexCount(index);
                lineRenderer.enabled = true;

            }

        }
    }

    /// <summary>
    /// Clear the trajectory
    /// </summary>
    public void clearTracjector()
    {
        // Both predictTrajectory and this method use the animator unchecked, so
        // m_trajectorAnimator must be assigned.
        m_trajectorAnimator.enabled = false;
        isPredicting = false;
        if (lineRenderer != null)
        {
            lineRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Update the trajectory to reflect any changes
    /// </summary>
    public void updateTrajectory()
    {
        // Does not hide the line. It only lets the next predictTrajectory call recompute.
        isPredicting = false;
    }
}
