/* Server Seed version */
public class SvSeed : SvPlaceable {
}
