/*
 * Each frame places the boomerang at the position given by the curve cursor and spins it about Z
 * by BoomerangRotationSpeed degrees, so the spin rate follows the frame rate.
 */
using UnityEngine;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;

public class BoomerangController : MonoBehaviour
{
    public BGCcCursor BoomerangCurve;
    public Transform BoomerangTransform;
    public float BoomerangRotationSpeed  = 1;
	
    void Start()
    {
	
    }
	
    void Update ()
    {
        BoomerangTransform.position = BoomerangCurve.CalculatePosition();
        BoomerangTransform.Rotate(0,0,BoomerangRotationSpeed);
    }
}
