/* Shared Safe version */
public class ShSafe : ShEntity {
}
