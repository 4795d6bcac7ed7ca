using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections;

public class ClPlayer : ClMovable {

    [SerializeField]
    protected ShPlayer player;

    public Transform headBone;
    public Animator animator;
    public AudioSource footstepSource;

    [NonSerialized] public bool isMain;
    [NonSerialized] public bool isNPC;
    [NonSerialized] public TypingState typingState;
    [NonSerialized] public bool zoom;
    [NonSerialized] public ShEntity highlightEntity;
    [NonSerialized] public ShEquipable[] equipable;
    byte jobIndex;
    Text chatText;

    public override IEnumerator MoveEffects() {
        WaitForSeconds delay = new WaitForSeconds(0.4f);
        while (true) {
            yield return delay;
            if (!player.curTransport && player.CanMove() && player.positionRB.velocity.sqrMagnitude > 1f) {
                footstepSource.clip = clManager.footstepClips[UnityEngine.Random.Range(0, clManager.footstepClips.Length)];
                footstepSource.Play();
            }
        }
    }

    public override void PlayHitEffect(RaycastHit hit, bool unarmored) { throw new NotImplementedException(); }

    public override void ClEntityData(NetworkReader reader) {
        base.ClEntityData(reader);
        isMain = reader.ReadBoolean();
        player.username = reader.ReadString();
        jobIndex = reader.ReadByte();
        isNPC = reader.ReadBoolean();
        if (isMain) {
            clManager.myPlayer = player;
            clManager.myID = player.ID;
            clManager.loaded = true;
        }
    }

    public override void Initialize() {
        base.Initialize();
        player.job = player.jobs[jobIndex];
        if (isMain) {
            clManager.DestroyCurrentMenu();
            clManager.StartHUD(player);
            player.manager.mainCamera.SetToPlayer(player);
            player.manager.mainCamera.SetCamera(player.manager.mainCamera.cameraMode);
            StartCoroutine(CheckKeys());
        }
    }

    IEnumerator CheckKeys() {
        MainCamera mainCamera = player.manager.mainCamera;
        while (true) {
            yield return null;
            if (!clManager.currentMenu) {
                if (clManager.GetKeyDown(Key.GlobalChat)) clManager.ShowChatMenu(TypingState.Global);
                else if (clManager.GetKeyDown(Key.LocalChat)) clManager.ShowChatMenu(TypingState.Local);
                else if (clManager.GetKeyDown(Key.MissonMenu)) clManager.ShowPlayersMenu();
                else if (clManager.GetKeyDown(Key.CycleCamera)) mainCamera.CycleCamera();
                mainCamera.GetMouseInput();
            }
            mainCamera.HandleCamera();
        }
    }

    public bool IsFirstPerson() {
        return player.manager.mainCamera.cameraMode == CameraMode.FirstPerson;
    }

    public void SetLayer(bool firstPerson) {
        int layer = firstPerson ? LayerIndex.firstPersonLayer : LayerIndex.defaultLayer;
        if (player.curEquipable) player.curEquipable.clItem.SetLayer(layer);
    }

    public void AssignToActor(SkinnedMeshRenderer wearableMesh) { throw new NotImplementedException(); }
    public void ChangeEquipment(int slot, ShEquipable item) { throw new NotImplementedException(); }
    public void SendWearable(int itemIndex) { throw new NotImplementedException(); }
    public IEnumerator UpdateInjured() { throw new NotImplementedException(); }
    public IEnumerator UpdateFires() { throw new NotImplementedException(); }

    public void ClSetJob(byte jobIndex) {
        player.job = player.jobs[jobIndex];
        if (isMain) player.job.SetJobClient();
        clManager.RefreshListMenu<PlayersMenu>(player);
    }

    public void ClView(int entityID, byte[] items) { throw new NotImplementedException(); }
    public void ClSearching(int targetID, byte[] items) { throw new NotImplementedException(); }
    public void ClShopping(int shopID, byte[] items) { throw new NotImplementedException(); }
    public void ClShowTradeInventory(int partnerID) { throw new NotImplementedException(); }
    public void ClShowSearchedInventory() { throw new NotImplementedException(); }

    public void ClSetEquipable(int itemIndex) {
        player.SetEquipable(itemIndex);
        if (isMain) clManager.HUD.UpdateHUDAmmo();
    }

    public void ClUnlockButtons(bool otherConfirmed) { throw new NotImplementedException(); }
    public void ClLockButtons() { throw new NotImplementedException(); }
    public void ClFinishTrade(bool success) { throw new NotImplementedException(); }
    public void ClUpdateShopValue(int itemIndex, int value) { throw new NotImplementedException(); }
    public void ClEnterTransport(int transportID, byte seat) { throw new NotImplementedException(); }
    public void ClExitTransport() { throw new NotImplementedException(); }
    public void ClJump() { throw new NotImplementedException(); }
    public void ClSetStance(int stanceIndex) { throw new NotImplementedException(); }
    public void ClShowATMMenu(int bankBalance) { throw new NotImplementedException(); }
    public void ClExperience(int experience, bool positive) { throw new NotImplementedException(); }
    public void ClRank(int rank) { throw new NotImplementedException(); }

    public void ClLocalChatMessage(string text) {
        if (chatText) Destroy(chatText.gameObject);
        chatText = new GameObject(player.username).AddComponent<Text>();
        chatText.transform.SetParent(headBone, false);
        chatText.transform.localPosition = Vector3.up;
        chatText.text = text;
        Destroy(chatText.gameObject, 8f);
    }

    public void ClVoiceChat(byte[] data) { throw new NotImplementedException(); }
    public void ClApartmentOwner(int apartmentID, byte placeIndex) { throw new NotImplementedException(); }
}
