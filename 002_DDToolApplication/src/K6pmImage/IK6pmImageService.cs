namespace DDTool.Application.K6pmImage;

/// <summary>
/// K6PMのセンサ画像ファイルをプロジェクトの保存時にセンサフォルダへ写すサービス
/// </summary>
public interface IK6pmImageService
{
}
