using DDTool.Application.Common.Interface;
using System;

namespace DDTool.Application.Project;

/// <summary>
/// プロジェクトのサービスの機能を表します。
/// </summary>
public interface IProjectService : IApplicationService
{
    /// <summary>
    /// アプリケーション名を取得します。
    /// </summary>
    string ApplicationName { get; }

    /// <summary>
    /// アプリケーションのバージョンを取得します。
    /// </summary>
    Version ApplicationVersion { get; }

    /// <summary>
    /// アプリケーションのバージョンの表示用文字列を取得します。
    /// </summary>
    string ApplicationVersionText { get; }

    /// <summary>
    /// プロジェクトを開く前に発生します。
    /// </summary>
    event EventHandler? ProjectOpenPreExecute;

    /// <summary>
    /// プロジェクトを開いた後に発生します。
    /// </summary>
    event EventHandler? ProjectOpenPostExecute;

    /// <summary>
    /// プロジェクトを保存する前に発生します。
    /// </summary>
    event EventHandler? ProjectSavePreExecute;

    /// <summary>
    /// プロジェクトを保存した後に発生します。
    /// </summary>
    event EventHandler<bool>? ProjectSavePostExecute;

    /// <summary>
    /// データファイルの保存要求時に発生します。
    /// </summary>
    event EventHandler<string>? DataFileSaveRequest;

    /// <summary>
    /// データファイルの読取り要求時に発生します。
    /// </summary>
    event EventHandler? DataFileLoadRequest;

    /// <summary>
    /// データファイルの削除要求時に発生します。
    /// </summary>
    event EventHandler? DataFileDeleteRequest;

    /// <summary>
    /// プロジェクトを取得します。
    /// </summary>
    Project Project { get; }

    /// <summary>
    /// プロジェクトフォルダの存在を調べます。
    /// </summary>
    /// <param name="projectFolderLocation">プロジェクトフォルダを配置する場所の絶対パス。</param>
    /// <param name="projectName">プロジェクト名。</param>
    /// <returns>プロジェクトフォルダが存在する場合は true、存在しない場合は false。</returns>
    bool ExistsSameNameProjectFolder(string projectFolderLocation, string projectName);

    /// <summary>
    /// プロジェクトが作成可能か調べます。
    /// </summary>
    /// <param name="projectFolderLocation">プロジェクトフォルダを配置する場所の絶対パス。</param>
    /// <param name="projectName">プロジェクト名。</param>
    /// <returns>プロジェクトが作成可能な場合は true、作成できない場合は false。</returns>
    bool CanCreateNewProject(string projectFolderLocation, string projectName);

    /// <summary>
    /// 新規プロジェクトを作成します。
    /// </summary>
    /// <param name="projectFolderLocation">プロジェクトフォルダを配置する場所の絶対パス。</param>
    /// <param name="projectName">プロジェクト名。</param>
    void CreateNewProject(string projectFolderLocation, string projectName);

    /// <summary>
    /// プロジェクトを開きます。
    /// </summary>
    /// <param name="path">プロジェクトフォルダへの絶対パス。</param>
    /// <returns>プロジェクトを開くことに成功した場合は true、失敗した場合は false。</returns>
    bool OpenProject(string path);

    /// <summary>
    /// プロジェクト名を変更可能か調べます。
    /// </summary>
    /// <param name="newName">新しいプロジェクト名。</param>
    /// <param name="alsoProjectFolderName">プロジェクトフォルダ名の変更を要求する場合は true、それ以外は false。</param>
    /// <returns>プロジェクト名を変更可能な場合は true、プロジェクトが開かれていない場合や必須条件に当てはまらないなどで、変更できない場合は false。</returns>
    bool CanChangeProjectName(string newName, bool alsoProjectFolderName);

    /// <summary>
    /// プロジェクト名を変更します。
    /// <para>プロジェクトフォルダ名を変更する場合は、プロジェクト一式に配置されているサブフォルダ名も変更されて、
    /// プロジェクトファイルの変更を示す印が付けられます。</para>
    /// </summary>
    /// <param name="newName">新しいプロジェクト名。</param>
    /// <param name="alsoProjectFolderName">プロジェクトフォルダ名の変更を要求する場合は true、それ以外は false。</param>
    void ChangeProjectName(string newName, bool alsoProjectFolderName);

    /// <summary>
    /// プロジェクトを保存できるか調べます。
    /// </summary>
    /// <returns>保存できる場合は true、保存できない場合は false。</returns>
    bool CanSave();

    /// <summary>
    /// プロジェクトを保存します。
    /// </summary>
    void Save();

    /// <summary>
    /// データファイルの削除要求を送出します。
    /// </summary>
    /// <param name="machineAndDeviceId">変化が生じたデバイスのMachineAndDeviceId。</param>
    internal void RaiseDataFileDeleteRequest(Guid machineAndDeviceId);
}
