/// <summary>
/// 保存できるシングルトンの基底クラス
/// </summary>
public class SavableSingleton<T>
{
}
