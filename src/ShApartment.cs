using UnityEngine;

public class ShApartment : ShEntrance
{
    public SvApartment svApartment;
}
