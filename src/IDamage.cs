/// <summary>
/// ダメージインターフェース: anything that takes damage.
/// </summary>
public interface IDamage
{
    void Damage(int power);
}
