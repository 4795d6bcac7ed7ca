/* Server Restrained version */
public class SvRestrained : SvUsable {
}
