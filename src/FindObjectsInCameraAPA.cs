/*
 * While switched on, publishes the parking spaces tagged "APAPark" that the top camera can see as
 * ParkInfo entries in the shared apaData, with their bound points given relative to the car. Start
 * forces a square camera aspect, resolves IManagerData, creates the coroutine once, and registers
 * OpenAPA and CloseAPA with SingletonManager. OpenAPA resumes that coroutine and CloseAPA stops it
 * and empties the list. On each pass, under _lockObjectAPA, the list is cleared and refilled, so
 * readers taking the same lock see one full frame.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
public class FindObjectsInCameraAPA : MonoBehaviour
{
    public Camera topAPACamera;
    private IManagerData _managerData;
    public Transform car;

    System.Collections.IEnumerator enumerator;
    void Start()
    {
        topAPACamera.aspect = 1f;
        _managerData = DependencyInJector.Resolve<IManagerData>();
        enumerator = DetectObjectsInViewAPA();
        MonoBehaviourSingleton<SingletonManager>.Instance.AttachMethod(OpenAPA);
        MonoBehaviourSingleton<SingletonManager>.Instance.AttachMethod(CloseAPA);
    }
    public void OpenAPA()
    {
        if (enumerator != null)
        {
            StopCoroutine(enumerator);
        }
        // The same iterator instance is resumed, not recreated, so its local park array from the
        // first run is kept.
        StartCoroutine(enumerator);
    }
    public void CloseAPA()
    {
        _managerData.apaData.ApaParks.Clear();
        StopCoroutine(enumerator);
    }
    System.Collections.IEnumerator DetectObjectsInViewAPA()
    {

        // Parks are looked up by tag only once, when the coroutine first runs; parks tagged later
        // are not seen.
        GameObject[] allParks = GameObject.FindGameObjectsWithTag("APAPark");
        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            lock (_managerData._lockObjectAPA)
            {
                _managerData.apaData.ApaParks.Clear();
                foreach (GameObject park in allParks)
                {
                    if (park != null && IsObjectInView(park))
                    {
                        ParkProperty parkProperty;
                        park.TryGetComponent<ParkProperty>(out parkProperty);
                        var parkInfo = new Simulation.Data.ParkInfo();
                        // The park type is cast directly to the generated TypePark enum, so both
                        // must use the same numeric values.
                        parkInfo.ParkType = (Simulation.Data.ParkInfo.Types.TypePark)parkProperty.parkType;
                        parkInfo.Status = parkProperty.occupyStatus;
                        for (int i = 0; i < parkProperty.parkBound.Count; i++)
                        {
                            var point = new Simulation.Data.PointV3();
                            Vector2 vehiclePoint = PointToVehicleCoordinate(parkProperty.parkBound[i].position, this.car.transform.position);
                            point.X = vehiclePoint.x;
                            // Height is always 0; the second vehicle-plane coordinate goes into Z.
                            point.Y = 0;
                            point.Z = vehiclePoint.y;
                            parkInfo.BoundingBoxs.Add(point);
                        }
                        _managerData.apaData.ApaParks.Add(parkInfo);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Subtracts the car position and a 1.5 offset along world x, drops height, and rotates about
    /// the negated offset by car yaw plus 90 degrees. With yaw 0 and an object 1.5 along x from the
    /// car, temp is (0,0,0); rotating it 90 degrees about (-1.5,0,0) gives roughly (-1.5, 1.5).
    /// </summary>
    private Vector2 PointToVehicleCoordinate(Vector3 objVector3, Vector3 carVector3)
    {
        Vector3 rearForward = new Vector3(1.5f, 0, 0);
        Vector3 temp = (objVector3 - carVector3) - rearForward;
        Vector3 point = new Vector3() { x = temp.x, y = 0, z = temp.z };
        Vector3 resultPoint = RotateAround(point, (-1) * rearForward, this.car.transform.eulerAngles.y + 90);

        return new Vector2() { x = resultPoint.x, y = resultPoint.z };
    }


    /// <summary>
    /// Standard 2-D rotation in the x-z plane about centerB; a point at offset (1,0) from the
    /// center turns to (0,1) at 90 degrees. The y input is ignored and the output y is 0.
    /// </summary>
    private Vector3 RotateAround(Vector3 pointA, Vector3 centerB, float angleDegrees)
    {
        float angleRadians = angleDegrees * Mathf.Deg2Rad;
        float x = (pointA.x - centerB.x) * Mathf.Cos(angleRadians) - (pointA.z - centerB.z) * Mathf.Sin(angleRadians) + centerB.x;
        float y = (pointA.x - centerB.x) * Mathf.Sin(angleRadians) + (pointA.z - centerB.z) * Mathf.Cos(angleRadians) + centerB.z;
        return new Vector3(x, 0, y);
    }
    private bool IsObjectInView(GameObject obj)
    {
        Vector3 objPos = topAPACamera.WorldToViewportPoint(obj.transform.position);
        // Only the object's pivot is tested: viewport x and y within 0..1 and z positive, meaning
        // in front of the camera. An object whose pivot is off-screen is dropped even if part of
        // it is visible.
        return objPos.x >= 0 && objPos.x <= 1 && objPos.y >= 0 && objPos.y <= 1 && objPos.z > 0;
    }

}
