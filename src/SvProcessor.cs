using UnityEngine;

/* Server Processor version */
public class SvProcessor : SvFurniture {

}
