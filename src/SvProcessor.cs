using UnityEngine;
using UMA.CharacterSystem;

/* Server Processor version */
public class SvProcessor : SvFurniture {

}
