// A wearable slot, also the index into ShManager.nullWearable and ShPlayer.curWearables.
public enum WearableType { Head, Face, Body, Armor, Hands, Legs, Feet, Back }
