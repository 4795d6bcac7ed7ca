// The four floats of the Stats packet, in their order, as HUD.UpdateStat indices.
public enum Stat { HP, HGR, VIT, SPL }
