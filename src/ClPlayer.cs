using UnityEngine;
using System;
using System.Collections;

public class ClPlayer : ClMovable {

    [SerializeField]
    protected ShPlayer player;

    public Transform headBone;
    public Animator animator;

    [NonSerialized] public bool isMain;
    [NonSerialized] public bool isNPC;
    [NonSerialized] public TypingState typingState;
    [NonSerialized] public bool zoom;
    [NonSerialized] public ShEntity highlightEntity;
    [NonSerialized] public ShEquipable[] equipable;

    public override IEnumerator MoveEffects() { throw new NotImplementedException(); }
    public override void PlayHitEffect(RaycastHit hit, bool unarmored) { throw new NotImplementedException(); }

    public bool IsFirstPerson() {
        return player.manager.mainCamera.cameraMode == CameraMode.FirstPerson;
    }

    public void SetLayer(bool firstPerson) { throw new NotImplementedException(); }
    public void AssignToActor(SkinnedMeshRenderer wearableMesh) { throw new NotImplementedException(); }
    public void ChangeEquipment(int slot, ShEquipable item) { throw new NotImplementedException(); }
    public void SendWearable(int itemIndex) { throw new NotImplementedException(); }
    public IEnumerator UpdateInjured() { throw new NotImplementedException(); }
    public IEnumerator UpdateFires() { throw new NotImplementedException(); }
    public void ClSetJob(byte jobIndex) { throw new NotImplementedException(); }
    public void ClView(int entityID, byte[] items) { throw new NotImplementedException(); }
    public void ClSearching(int targetID, byte[] items) { throw new NotImplementedException(); }
    public void ClShopping(int shopID, byte[] items) { throw new NotImplementedException(); }
    public void ClShowTradeInventory(int partnerID) { throw new NotImplementedException(); }
    public void ClShowSearchedInventory() { throw new NotImplementedException(); }
    public void ClSetEquipable(int itemIndex) { throw new NotImplementedException(); }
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
    public void ClLocalChatMessage(string text) { throw new NotImplementedException(); }
    public void ClVoiceChat(byte[] data) { throw new NotImplementedException(); }
    public void ClApartmentOwner(int apartmentID, byte placeIndex) { throw new NotImplementedException(); }
}
