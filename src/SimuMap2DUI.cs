/*
 * Wires two UI controls. The button shows or hides the settings popup. The toggle records its
 * state in the shared data and enables one of two car controllers. VehicleControllerMotion reads
 * that shared flag on every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimuMap2DUI : MonoBehaviour
{
    private IManagerData _managerData;
    [Header("切换车辆控制")]
    public Button buttonSwitchCar;
    public GameObject gameObjectSetingPopup;
    public Toggle toggleSwitchVehicle;
    public PrometeoCarController prometeoCarController;
    public VehicleControllerMotion vehicleControllerMotion;
    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        // RemoveAllListeners clears only listeners added from script, not ones set in the
        // inspector.
        buttonSwitchCar.onClick.RemoveAllListeners();
        buttonSwitchCar.onClick.AddListener(() =>
        {
            if (gameObjectSetingPopup.activeInHierarchy)
                gameObjectSetingPopup.SetActive(false);
            else
                gameObjectSetingPopup.SetActive(true);
        });

        toggleSwitchVehicle.onValueChanged.RemoveAllListeners();
        toggleSwitchVehicle.onValueChanged.AddListener((ison) =>
        {
            // The flag is written before the components swap, so VehicleControllerMotion sees the
            // new mode on its next physics step.
            _managerData.isDataVehicleController = ison;
            // True hands the wheels to VehicleControllerMotion and disables PrometeoCarController.
            // False does the reverse.
            if (ison)
            {
                prometeoCarController.gameObject.GetComponent<PrometeoCarController>().enabled = false;
                vehicleControllerMotion.gameObject.GetComponent<VehicleControllerMotion>().enabled = true;
            }
            else
            {
                prometeoCarController.gameObject.GetComponent<PrometeoCarController>().enabled = true;
                vehicleControllerMotion.gameObject.GetComponent<VehicleControllerMotion>().enabled = false;
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
