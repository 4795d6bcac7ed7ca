using BeardedManStudios.Forge.Networking;
using UnityEngine;

public abstract class SvItem : SvEntity {
}
