using UnityEngine;
using Barebones.MasterServer;

using UMA.CharacterSystem;

/* Client Restrained version */
public class ClRestrained : ClUsable {
}
