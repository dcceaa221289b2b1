/*
 * Option window that adds a push-notification toggle and a close button to the volume sliders of
 * its base. SetValue fills the sliders from the current settings and shows Mask. Update keeps
 * writing slider changes into the audio volumes, passing the home BGM as the track to start. On
 * close, a changed notification slider is applied. If notifications are then on, the user data is
 * fetched, and its callback schedules a local notification for when stamina will be full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ApiAccess;
using Common;
using Common.DataAccess;

public class OptionWindow : OptionBase
{
    [SerializeField]
    Slider Push_sl;   //プッシュ通知用のスライダー

    [SerializeField]
    private Button CloseBtn;

    [SerializeField]
    private GameObject Mask;

    // Use this for initialization
    void Start()
    {
        CloseBtn.onClick.AddListener(PressCloseBtn);
    }

    // Update is called once per frame
    void Update()
    {
        SoundMove("BGM_home");
    }

    public void SetValue()
    {
        //音量の反映
        SetVoluime_Ctr();

        //プッシュ通知状態の把握
        if (Push_sl != null)
        {
            // The notification state is read as a number and used directly as the slider value.
            Push_sl.value = (float)System.LocalNotificationController.getActiveLocalNotification();
        }

        if (Mask != null)
        {
            Mask.SetActive(true);
        }
    }

    private void PressCloseBtn()
    {
        // Only a changed value is applied, so closing without touching the toggle makes no API
        // call.
        if (Push_sl.value != System.LocalNotificationController.getActiveLocalNotification())
        {
            ChagePush((short)Push_sl.value);
            if (System.LocalNotificationController.getActiveLocalNotification() == 1)
            {
                IDictionary SendData = new Dictionary<string, object>() {{ "user_id", PlayerPrefs.GetString("user_id") }};

                ApiModule.ModuleInstance.SetApiRequest(new ApiRequest(ApiConfig.USER_DATA, SendData, LocalNotificationCallback));
                ApiModule.ModuleInstance.AccessStart();

            }
        }

        if(Mask != null)
        {
            Mask.SetActive(false);
        }

        WindowBase.WindowDeleteAnim(this.gameObject);
        AudioManager.Instance.Play("SE_cancel");
    }

    private void ChagePush(short _value)
    {
        System.LocalNotificationController.swichLocalNotification(System.Convert.ToInt16(_value));
        Debug.Log(System.LocalNotificationController.getActiveLocalNotification());
    }

    private IEnumerator LocalNotificationCallback(IDictionary receiveData)
    {
        IDictionary userData = null;
        if (!CommonUtil.IsEmpty(receiveData, "user_data"))
        {
            IList dataList = receiveData["user_data"] as IList;
            userData = dataList[0] as IDictionary;

			// recover_time is split on ':' and combined as first field × 60 + second field.
			// Example: "2:30" gives 150.
			string[] getTime =  userData["recover_time"].ToString().Split(':');
            List<growthMaster> growthData = GameDataModule.GetData<growthMaster>(Common.CommonConst.MASTER_RES_DATA[1]);
            // Looks up the growth row whose level equals the user's rank, to get that rank's
            // max_stamina.
            growthMaster resData = GameDataModule.Find<growthMaster>(growthData, rowData => rowData.level == System.Convert.ToInt32(userData["rank"]));

            // One less than the stamina still missing. Example: max 50, now 40 gives 9.
            int recoveryStamina = resData.max_stamina - System.Convert.ToInt32(userData["now_stamina"]) - 1;
            int recoveryTime = ( System.Convert.ToInt32(getTime[0]) * 60 ) + System.Convert.ToInt32(getTime[1]);

            if (recoveryStamina > 0)
            {
                // Delay is 3 × 60 per missing point plus recoveryTime. Example: 9 × 180 + 150 =
                // 1770. At full stamina, or one point below, recoveryStamina is 0 or less and
                // nothing is scheduled.
                System.LocalNotificationController.addLocalPush("スタミナが全回復しました♪", (recoveryStamina * 3 * 60 + recoveryTime), 0 , 0 );
            }
        }
        yield break;
    }

    private void OnDestroy()
    {
        Push_sl = null;
        CloseBtn = null;
        Mask = null;

        base.BaseDestroy();
    }
}
