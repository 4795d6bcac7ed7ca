/*
 * The client half of a player reads the server's activation and entity data, and for the local
 * player starts two per-frame coroutines: one for menu keys, highlighting and the camera, and one
 * that turns input, voice and pose into server messages. Its action list decides what menus offer
 * when this player is the local one, another human or an NPC, judged from the local player held in
 * clManager. The Cl methods apply server messages to the shared ShPlayer and clManager state for
 * trades, inventories, transports, stances, chat and voice. Initialize reads isMain and jobIndex,
 * so ClEntityData must run first.
 */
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
    public AudioSource voiceSource;

    /// <summary>
    /// Set from entity data; true only for the player this client controls.
    /// </summary>
    [NonSerialized] public bool isMain;
    /// <summary>
    /// Also from entity data; NPCs fail OtherTest and are the only possible employers.
    /// </summary>
    [NonSerialized] public bool isNPC;
    [NonSerialized] public TypingState typingState;
    [NonSerialized] public bool zoom;
    [NonSerialized] public ShEntity highlightEntity;
    /// <summary>
    /// The four hotkey slots. Only the local player gets them, in Initialize, and all of them hold
    /// hands until ChangeEquipment fills a slot.
    /// </summary>
    [NonSerialized] public ShEquipable[] equipable;
    /// <summary>
    /// Held from ClEntityData until Initialize turns it into a job.
    /// </summary>
    byte jobIndex;
    /// <summary>
    /// The single floating chat label; a new message replaces it.
    /// </summary>
    Text chatText;

    public override IEnumerator MoveEffects() {
        // Every 0.4 s a random footstep plays if the player is on foot, able to move and faster
        // than 1 m/s, since a squared speed above 1 means a speed above 1.
        WaitForSeconds delay = new WaitForSeconds(0.4f);
        while (true) {
            yield return delay;
            if (!player.curTransport && player.CanMove() && player.positionRB.velocity.sqrMagnitude > 1f) {
                // The integer Range excludes its upper bound, so every index from 0 to Length - 1
                // can come up.
                footstepSource.clip = clManager.footstepClips[UnityEngine.Random.Range(0, clManager.footstepClips.Length)];
                footstepSource.Play();
            }
        }
    }

    public override void PlayHitEffect(RaycastHit hit, bool unarmored) {
        // Unarmoured hits draw blood and armoured ones draw sparks, both at the hit point under
        // the player's parent.
        if (unarmored)
            clManager.bloodBuffer.Execute(hit, player.GetParent());
        else
            clManager.sparksBuffer.Execute(hit, player.GetParent());
    }

    public override void ClUpdateHealth(float newHealth, bool activate) {
        base.ClUpdateHealth(newHealth, activate);
        // Only the local player's health reaches the HUD, and only once the HUD exists.
        if (isMain && clManager.HUD)
            clManager.HUD.UpdateStat((int)Stat.HP, player.health);
    }

    public override void ClActivateEntity(NetworkReader reader) {
        // The reads must follow the sender's write order: first the base fields, then the
        // wearables as one sized byte block, then the index of the held item.
        base.ClActivateEntity(reader);
        player.DeserializeWearables(reader.ReadBytesAndSize());
        ClSetEquipable(reader.ReadInt32());
    }

    public override void ClEntityData(NetworkReader reader) {
        // The sender fixes this order as well: isMain, username, job byte, NPC flag.
        base.ClEntityData(reader);
        isMain = reader.ReadBoolean();
        player.username = reader.ReadString();
        jobIndex = reader.ReadByte();
        isNPC = reader.ReadBoolean();
        // The local player registers itself in clManager, where the action tests and other code
        // look for it, and marks loading as done.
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
            // All four slots start as hands, so a slot hotkey asks for hands until its slot is
            // set.
            equipable = new ShEquipable[] { player.manager.hands, player.manager.hands, player.manager.hands, player.manager.hands };
            clManager.DestroyCurrentMenu();
            clManager.StartHUD(player);
            player.manager.mainCamera.SetToPlayer(player);
            player.manager.mainCamera.SetCamera(player.manager.mainCamera.cameraMode);
            // Both coroutines loop for as long as this component lives.
            StartCoroutine(CheckKeys());
            StartCoroutine(Controls());
        }
    }

    IEnumerator CheckKeys() {
        MainCamera mainCamera = player.manager.mainCamera;
        while (true) {
            // Each frame refreshes the highlight; then, with no menu open, the else-if chain
            // handles at most one shortcut, stopping at the first key pressed.
            yield return null;
            UpdateHighlight();
            if (!clManager.currentMenu) {
                if (clManager.GetKeyDown(Key.GlobalChat)) clManager.ShowChatMenu(TypingState.Global);
                else if (clManager.GetKeyDown(Key.LocalChat)) clManager.ShowChatMenu(TypingState.Local);
                else if (clManager.GetKeyDown(Key.MissonMenu)) clManager.ShowPlayersMenu();
                else if (clManager.GetKeyDown(Key.CycleCamera)) mainCamera.CycleCamera();
                else if (clManager.GetKeyDown(Key.Map)) clManager.legendT.gameObject.SetActive(!clManager.legendT.gameObject.activeSelf);
                else if (clManager.GetKeyDown(Key.Horn)) player.ActiveMovable().clMovable.PlayHorn();
                else if (clManager.GetKeyDown(Key.Use)) {
                    // Use toggles: it closes an open action menu, or else opens one for the
                    // highlighted entity.
                    if (clManager.currentActionMenu) clManager.DestroyActionMenu();
                    else clManager.EntityActionMenu();
                }
                // Mouse look is read only while no menu is open, but the camera is driven every
                // frame.
                mainCamera.GetMouseInput();
            }
            mainCamera.HandleCamera();
        }
    }

    void UpdateHighlight() {
        RaycastHit hit;
        // In a transport the highlight is that transport; otherwise it is the ShEntity above the
        // collider hit within 8 m along the view, or null.
        highlightEntity = player.curTransport ? player.curTransport : Physics.Raycast(player.originT.position, player.originT.forward, out hit, 8f, MaskIndex.hitscanMask) ? hit.collider.GetComponentInParent<ShEntity>() : null;
    }

    public override void RefreshActions() {
        // Each entry holds a label, a test checked when a menu is built, and the method a click
        // runs. The list belongs to the viewed player, while the tests look at isMain and at the
        // local player through clManager.
        actions.Add(new Action("Inventory", SelfTest, clManager.ShowEquipmentInventory));
        actions.Add(new Action("Request Items", SelfTest, clManager.ShowRequestItemsMenu));
        actions.Add(new Action("Requests", SelfTest, clManager.ShowRequestsMenu));
        actions.Add(new Action("Trade", OtherTest, TradeAction));
        actions.Add(new Action("Deliver Item", OtherTest, DeliverAction));
        actions.Add(new Action("Furniture", SelfTest, clManager.ShowFurnitureInventory));
        actions.Add(new Action("Invite", InviteTest, InviteAction));
        actions.Add(new Action("Kick Out", KickOutTest, KickOutAction));
        // Hands Up is offered on any other player who can move and is not already surrendered.
        actions.Add(new Action("Hands Up", () => !isMain && player.CanMove() && !Surrendered(), () => SendID(MessageTypes.HandsUp)));
        actions.Add(new Action("Search", () => !isMain && (Surrendered() || !player.CanMove()), () => SendID(MessageTypes.Search)));
        // Restrain needs a surrendered target that is not yet restrained, and handcuffs in the
        // local player's inventory.
        actions.Add(new Action("Restrain", () => !isMain && Surrendered() && !player.IsRestrained() && clManager.myPlayer.HasItem(player.manager.handcuffs.index), () => SendID(MessageTypes.Restrict)));
        // A police officer's release is sent as Unrestrict and anyone else's as Free.
        actions.Add(new Action("Free", () => !isMain && player.IsRestrained(), () => SendID(Police() ? MessageTypes.Unrestrict : MessageTypes.Free)));
        // Crimes on oneself and Show Crimes on another player (police only) send the same message
        // with the viewed player's ID.
        actions.Add(new Action("Crimes", SelfTest, () => SendID(MessageTypes.ShowCrimes)));
        actions.Add(new Action("Show Crimes", () => !isMain && Police(), () => SendID(MessageTypes.ShowCrimes)));
        actions.Add(new Action("Drug Test", () => !isMain && Police(), () => SendID(MessageTypes.DrugTest)));
        // Put In Car sends the first transport that Car finds, and the click searches again.
        actions.Add(new Action("Put In Car", () => !isMain && player.IsRestrained() && !player.curTransport && Car(), () => clManager.SendToServer(Channel.Reliable, MessageTypes.Embark, player.ID, Car().ID)));
        actions.Add(new Action("Jail", () => !isMain && Police() && player.IsRestrained(), () => SendID(MessageTypes.PlaceInJail)));
        // An employer offers Get Job when the local player's job differs from its own, and Quit
        // Job when the two match.
        actions.Add(new Action("Get Job", () => Employer() && player.job.jobIndex != clManager.myPlayer.job.jobIndex, () => SendID(MessageTypes.GetJob)));
        actions.Add(new Action("Quit Job", () => Employer() && player.job.jobIndex == clManager.myPlayer.job.jobIndex, () => SendID(MessageTypes.QuitJob)));
        base.RefreshActions();
    }

    void SendID(byte type) {
        clManager.SendToServer(Channel.Reliable, type, player.ID);
    }

    /// <summary>
    /// Being restrained or holding the surrender item both count as surrendered.
    /// </summary>
    bool Surrendered() {
        return player.IsRestrained() || player.curEquipable.index == player.manager.surrender.index;
    }

    /// <summary>
    /// Checks the local player's job group, not the viewed player's.
    /// </summary>
    bool Police() {
        return clManager.myPlayer.job.info.groupIndex == GroupIndex.LawEnforcement;
    }

    /// <summary>
    /// An employer is an NPC that is not a shop and whose job is not Citizen.
    /// </summary>
    bool Employer() {
        return isNPC && !player.shop && player.job.jobIndex != JobIndex.Citizen;
    }

    ShTransport Car() {
        byte seat;
        // Returns the first transport in entity order that is unowned (state 0) or owned by the
        // local player, not dead, has a free passenger seat and lies within 8 m of the local
        // player. The seat it finds is thrown away.
        foreach (ShEntity e in player.manager.entities) {
            ShTransport t = e as ShTransport;
            if (t && (t.state == 0 || t.owner == clManager.myPlayer) && !t.IsDead() && t.EmptyPassenger(out seat) && clManager.myPlayer.Distance(t) < 8f)
                return t;
        }
        return null;
    }

    bool InviteTest() {
        // Inviting needs another human, an apartment owned by the local player, and both players
        // outside.
        return OtherTest() && clManager.myPlayer.ownedApartment && clManager.myPlayer.IsOutside() && player.IsOutside();
    }

    bool KickOutTest() {
        // Kicking out needs another human who stands in the place of the local player's own
        // apartment while the local player is there too.
        return OtherTest() && clManager.myPlayer.InOwnApartment() && player.GetPlace() == clManager.myPlayer.ownedPlace;
    }

    void InviteAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.Invite, player.ID);
    }

    void KickOutAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.KickOut, player.ID);
    }

    /// <summary>
    /// Always false for players.
    /// </summary>
    protected override bool ViewTest() {
        return false;
    }

    bool SelfTest() {
        return isMain;
    }

    /// <summary>
    /// Another human: neither the local player nor an NPC.
    /// </summary>
    bool OtherTest() {
        return !isMain && !isNPC;
    }

    void TradeAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.TradeRequest, player.ID);
    }

    void DeliverAction() {
        clManager.SendToServer(Channel.Reliable, MessageTypes.DeliverItem, player.ID);
    }

    public bool IsFirstPerson() {
        return player.manager.mainCamera.cameraMode == CameraMode.FirstPerson;
    }

    public void SetLayer(bool firstPerson) {
        // Only the held item changes layer, to the first-person layer in first person and to the
        // default layer otherwise.
        int layer = firstPerson ? LayerIndex.firstPersonLayer : LayerIndex.defaultLayer;
        if (player.curEquipable) player.curEquipable.clItem.SetLayer(layer);
    }

    // The mesh leaves the wearable's model for the wearable itself, which sits on the player.
    public void AssignToActor(SkinnedMeshRenderer wearableMesh) {
        // The lookup runs before SetParent, while the mesh still sits under the wearable; false
        // keeps its local pose under the new parent.
        wearableMesh.transform.SetParent(wearableMesh.GetComponentInParent<ShWearable>().GetPositionT(), false);
    }

    float Axis(Key plus, Key minus) {
        // Gives 1 for plus alone, -1 for minus alone, and 0 for both keys or neither.
        return (clManager.GetKeyDown(plus) ? 1f : 0f) - (clManager.GetKeyDown(minus) ? 1f : 0f);
    }

    IEnumerator Controls() {
        // The sent values remember what the server last received, so each message goes only on a
        // change.
        Vector3 sentInput = Vector3.zero, sentPosition = player.GetPosition();
        Quaternion sentRotation = player.GetRotationT().rotation;
        byte sentMode = MoveMode.Normal;
        int stance = StanceIndex.Stand, micPosition = 0;
        float sendTime = 0f;
        // One frame of samples for the codec and a 1024-byte output buffer, both reused every
        // frame.
        float[] samples = new float[clManager.sampleSize];
        byte[] encoded = new byte[1024];
        AudioClip mic = null;
        // Hotkeys 0 to 3 pick the equipable slots, 4 picks hands and 5 surrender.
        Key[] hotkeys = { Key.Item1, Key.Item2, Key.Item3, Key.Item4, Key.Hands, Key.Surrender };
        while (true) {
            yield return null;
            // When the player is not free, input drops to zero and mode to Normal, and the change
            // check below sends that once.
            bool free = !clManager.currentMenu && player.CanMove();
            // x is forward and back, y is yaw, z is strafe.
            player.input = free ? new Vector3(Axis(Key.Forward, Key.Backward), Axis(Key.YawRight, Key.YawLeft), Axis(Key.Right, Key.Left)) : Vector3.zero;
            // Fast wins when Fast and Slow are both held.
            player.mode = !free ? MoveMode.Normal : clManager.GetKeyDown(Key.Fast) ? MoveMode.Fast : clManager.GetKeyDown(Key.Slow) ? MoveMode.Slow : MoveMode.Normal;
            if (player.input != sentInput || player.mode != sentMode) {
                sentInput = player.input;
                sentMode = player.mode;
                clManager.SendToServer(Channel.Reliable, MessageTypes.UpdateInput, sentInput, sentMode);
            }
            if (free) {
                // Jump runs locally first; the server hears of it only if it succeeded.
                if (clManager.GetKeyDown(Key.Jump) && player.Jump())
                    clManager.SendToServer(Channel.Reliable, MessageTypes.Jump);
                int crouch = clManager.GetKeyDown(Key.Crouch) ? StanceIndex.Crouch : StanceIndex.Stand;
                // Only changes are sent, so letting go of crouch sends Stand once.
                if (crouch != stance) {
                    stance = crouch;
                    clManager.SendToServer(Channel.Reliable, MessageTypes.Stance, stance);
                }
                for (int i = 0; i < hotkeys.Length; i++)
                    if (clManager.GetKeyDown(hotkeys[i]))
                        clManager.SendToServer(Channel.Reliable, MessageTypes.TrySetEquipable, (i < 4 ? equipable[i] : i == 4 ? player.manager.hands : player.manager.surrender).index);
                ShGun gun = player.curEquipable as ShGun;
                if (clManager.GetKeyDown(Key.Reload) && gun && gun.CanReload())
                    clManager.SendToServer(Channel.Reliable, MessageTypes.Reload);
                // In a transport only the driver of an armed one fires; on foot the held item must
                // be usable. The shot is sent to the server and also played locally.
                if (clManager.GetKeyDown(Key.Fire) && (player.curTransport ? player.IsDriving() && player.curTransport.HasWeapons() : player.curEquipable.CanUse())) {
                    clManager.SendToServer(Channel.Reliable, MessageTypes.Fire);
                    player.Fire();
                }
                // Zoom follows the key. If StartZoom refuses, zoom falls back to false and is
                // tried again next frame while the key stays held.
                if (clManager.GetKeyDown(Key.Zoom) != zoom) {
                    zoom = !zoom;
                    if (!player.curEquipable.clEquipable.StartZoom(zoom))
                        zoom = false;
                }
            }
            if (free && clManager.GetKeyDown(Key.VoiceChat)) {
                // The microphone starts only on first use and records into a looping one-second
                // clip.
                if (!mic) {
                    mic = Microphone.Start(null, true, 1, clManager.transmitFrequency);
                    micPosition = 0;
                }
                int position = Microphone.GetPosition(null);
                // The clip is a ring buffer, and the unread span is the wrapped distance from
                // micPosition to the recording position. With a 16000-sample clip and 320-sample
                // frames, micPosition 15900 and position 300 give 400 unread: one frame is read,
                // micPosition becomes 220, and the 80 samples left wait.
                while ((position - micPosition + mic.samples) % mic.samples >= samples.Length) {
                    mic.GetData(samples, micPosition);
                    micPosition = (micPosition + samples.Length) % mic.samples;
                    int size = clManager.Compress(samples, ref encoded);
                    // Frames that encode to nothing are skipped; voice goes on the unreliable
                    // channel.
                    if (size > 0)
                        clManager.SendToServer(Channel.Unreliable, MessageTypes.VoiceChat, new SizedArray(encoded, size));
                }
            }
            else if (mic) {
                // Releasing the key or losing freedom stops recording, and the next press starts
                // again from position 0.
                Microphone.End(null);
                mic = null;
            }
            if (Time.time >= sendTime) {
                // Pose is sent at most sendRate times a second, for example every 0.1 s at a rate
                // of 10.
                sendTime = Time.time + 1f / player.sendRate;
                // A driver sends the transport's pose, a passenger sends nothing, and a player on
                // foot sends only a changed position.
                if (player.IsDriving())
                    clManager.SendToServer(Channel.Unreliable, MessageTypes.UpdateTransport, player.curTransport.GetPosition(), player.curTransport.GetRotation());
                else if (!player.curTransport && player.GetPosition() != sentPosition) {
                    sentPosition = player.GetPosition();
                    clManager.SendToServer(Channel.Unreliable, MessageTypes.UpdatePlayer, sentPosition, player.GetRotation());
                }
                // Rotation is checked on its own, whether in a transport or not.
                if (player.GetRotationT().rotation != sentRotation) {
                    sentRotation = player.GetRotationT().rotation;
                    clManager.SendToServer(Channel.Unreliable, MessageTypes.UpdateRotation, sentRotation);
                }
            }
        }
    }

    public void ChangeEquipment(int slot, ShEquipable item) {
        // slot indexes the four hotkey slots, which exist only for the local player.
        equipable[slot] = item;
    }

    public void SendWearable(int itemIndex) {
        clManager.SendToServer(Channel.Reliable, MessageTypes.SetWearable, itemIndex);
    }
    public IEnumerator UpdateInjured() {
        WaitForSeconds delay = new WaitForSeconds(1f);
        // Each second while the job is Paramedic, living knocked-out players get red markers and
        // other players lose any marker; once the job ends, all player markers are removed.
        while (player.job is Paramedic) {
            foreach (ShEntity e in player.manager.entities) {
                ShPlayer p = e as ShPlayer;
                if (p && p.GetStanceIndex() == StanceIndex.KnockedOut && !p.IsDead()) p.clEntity.StartMapMarker(Color.red);
                else if (p && p.clEntity.mapMarkerSprite) p.clEntity.DestroyMapMarker();
            }
            yield return delay;
        }
        foreach (ShEntity e in player.manager.entities)
            if (e is ShPlayer && e.clEntity.mapMarkerSprite) e.clEntity.DestroyMapMarker();
    }
    public IEnumerator UpdateFires() {
        WaitForSeconds delay = new WaitForSeconds(1f);
        // Each second while the job is Firefighter, every fire gets a red marker again; once the
        // job ends, the fire markers are removed.
        while (player.job is Firefighter) {
            foreach (ShEntity e in player.manager.entities)
                if (e is ShFire) e.clEntity.StartMapMarker(Color.red);
            yield return delay;
        }
        foreach (ShEntity e in player.manager.entities)
            if (e is ShFire && e.clEntity.mapMarkerSprite) e.clEntity.DestroyMapMarker();
    }

    public void ClSetJob(byte jobIndex) {
        // Every copy of the player takes the new job, but only the local player runs the client
        // job setup; the players menu refreshes either way.
        player.job = player.jobs[jobIndex];
        if (isMain) player.job.SetJobClient();
        clManager.RefreshListMenu<PlayersMenu>(player);
    }

    void SetOtherItems(int entityID, byte[] items) {
        // items packs 12-byte records of three ints, read in order: the item index, then the two
        // InventoryItem numbers. 36 bytes give 3 items, and a trailing partial record is ignored.
        ShEntity other = player.otherEntity = player.manager.FindByID(entityID);
        // The other entity's items are replaced and keyed by item index, so a repeated index keeps
        // its last record.
        other.myItems.Clear();
        NetworkReader reader = new NetworkReader(items);
        for (int i = 0; i < items.Length / 12; i++) {
            ShItem item = player.manager.GetEntity<ShItem>(reader.ReadInt32());
            other.myItems[item.index] = new InventoryItem(item, reader.ReadInt32(), reader.ReadInt32());
        }
    }

    public void ClView(int entityID, byte[] items) {
        SetOtherItems(entityID, items);
        clManager.ShowViewInventory();
    }

    public void ClSearching(int targetID, byte[] items) {
        SetOtherItems(targetID, items);
        clManager.ShowSearchingInventory();
    }
    public void ClShopping(int shopID, byte[] items) {
        SetOtherItems(shopID, items);
        clManager.ShowShoppingInventory();
    }

    public void ClShowTradeInventory(int partnerID) {
        // A new trade starts with empty offers on both sides and unlocked buttons.
        player.otherEntity = player.manager.FindByID(partnerID);
        player.tradeItems.Clear();
        player.otherEntity.tradeItems.Clear();
        player.lockedTrade = false;
        clManager.ShowTradeInventory();
    }

    public void ClShowSearchedInventory() {
        // Clears the local offer before the searched view opens.
        player.tradeItems.Clear();
        clManager.ShowSearchedInventory();
    }

    public void ClSetEquipable(int itemIndex) {
        player.SetEquipable(itemIndex);
        if (isMain) clManager.HUD.UpdateHUDAmmo();
    }

    public void ClUnlockButtons(bool otherConfirmed) {
        clManager.ShowGameMessage(otherConfirmed ? "Partner confirmed" : "Partner finalized");
        // The message always shows; the buttons change only if the trade menu is open.
        TradeMenu menu = clManager.currentMenu as TradeMenu;
        if (menu) menu.UnlockButtons(otherConfirmed);
    }

    public void ClLockButtons() {
        // Locks the trade even when no trade menu is open.
        player.lockedTrade = true;
        TradeMenu menu = clManager.currentMenu as TradeMenu;
        if (menu) menu.LockButtons();
    }

    public void ClFinishTrade(bool success) {
        // Ends the trade whether it succeeded or not: unlock, report, close the trade menu if it
        // is current, and forget the partner.
        player.lockedTrade = false;
        clManager.ShowGameMessage(success ? "Trade complete" : "Trade canceled");
        if (clManager.currentMenu as TradeMenu) clManager.DestroyCurrentMenu();
        player.otherEntity = null;
    }

    public void ClUpdateShopValue(int itemIndex, int value) {
        clManager.ShowGameMessage(player.manager.GetEntity<ShItem>(itemIndex).itemName + ": $" + value);
    }

    public void ClEnterTransport(int transportID, byte seat) {
        ShTransport transport = player.manager.FindByID<ShTransport>(transportID);
        // An unknown transport ID is ignored.
        if (!transport) return;
        player.EnterTransport(transport, seat);
        if (isMain) player.manager.mainCamera.ResetCamera();
    }

    public void ClExitTransport() {
        ShTransport transport = player.curTransport;
        // Does nothing when the player is not in a transport.
        if (!transport) return;
        player.ExitTransport();
        if (isMain) {
            // For the local player, leaving shows the vehicle's hidden interior again.
            if (transport.clTransport.hideInterior) transport.clTransport.hideInterior.SetActive(true);
            player.manager.mainCamera.ResetCamera();
        }
    }

    public void ClJump() {
        animator.SetTrigger("jump");
    }

    public void ClSetStance(int stanceIndex) {
        player.SetStance(stanceIndex);
        if (isMain)
            player.manager.mainCamera.ResetCamera();
    }
    public void ClShowATMMenu(int bankBalance) {
        clManager.ShowATMMenu(bankBalance);
    }

    public void ClExperience(int experience, bool positive) {
        clManager.ShowGameMessage((positive ? "+" : "-") + experience + " Experience");
    }

    public void ClRank(int rank) {
        clManager.ShowGameMessage("Promoted to rank " + rank);
    }

    public void ClLocalChatMessage(string text) {
        // Replaces the previous label, hangs the new one 1 unit above the head bone, and removes
        // it after 8 s.
        if (chatText) Destroy(chatText.gameObject);
        chatText = new GameObject(player.username).AddComponent<Text>();
        chatText.transform.SetParent(headBone, false);
        chatText.transform.localPosition = Vector3.up;
        chatText.text = text;
        Destroy(chatText.gameObject, 8f);
    }

    public void ClVoiceChat(byte[] data) {
        // Each packet decodes into a fresh buffer and plays as a new mono clip of size samples at
        // transmitFrequency, cutting off the clip before it.
        float[] samples = new float[clManager.sampleSize];
        int size = clManager.Decompress(data, ref samples);
        if (size > 0) {
            voiceSource.clip = AudioClip.Create(player.username, size, 1, clManager.transmitFrequency, false);
            voiceSource.clip.SetData(samples, 0);
            voiceSource.Play();
        }
    }
    public void ClApartmentOwner(int apartmentID, byte placeIndex) {
        player.ownedApartment = player.manager.FindByID<ShApartment>(apartmentID);
        // An unknown apartment ID clears both the apartment and its place.
        player.ownedPlace = player.ownedApartment ? player.manager.places[placeIndex] : null;
    }
}
