/*
 * Server ATM entity type that adds nothing to SvEntity.
 */
using UnityEngine;

public class SvATM : SvEntity
{

}
