/*
 * Sells a tank fill at a fixed price when the object is used. Awake writes the price into the
 * Usable's label. OnUse checks the player's cash, finds the car from the player's car controller,
 * then charges, fills the car and plays a sound.
 */
using UnityEngine;

public class GasStationUsable : MonoBehaviour
{

  
    public int gasPrice = 100;
   
    CarDamage car;

    void Awake()
    {
        PixelCrushers.DialogueSystem.Usable usable = GetComponent<PixelCrushers.DialogueSystem.Usable>();
        if (usable != null)
        {
            // The label is built once, so later changes to gasPrice are not shown.
            usable.overrideName = "Fill Up [$" + gasPrice + "]";
        }
    }
    public void OnUse()
    {

        // Cash equal to the price is enough to buy.
        if (gasPrice > dalreno.Singleton<WL>.Instance.Cash)
        {
           dalreno.Singleton<UI>.Instance.popupUI.OutOfCashMessage();
        }
        else
        {
            // Without a car driven yet there is nothing to fill, and nothing is charged.
            AwesomeController last = dalreno.Singleton<Manager>.Instance.stoner.carController;
            car = last != null ? last.car : null;

            if (car != null)
            {
                dalreno.Singleton<WL>.Instance.Cash -= gasPrice;
                // Passes the car's full capacity rather than the missing amount.
                car.FillUp(car.gasCapacity);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("autoGas", transform, 1f);
            }
        }
    }
}
