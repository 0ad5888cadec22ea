/// <summary>
/// Ends a king's knockback exactly as the boss base controller does.
/// </summary>
public class KingKnockbackMoveController : BossKnockbackMoveController
{
    public override void EndKockback()
    {
        base.EndKockback();
    }
}
