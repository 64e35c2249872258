/*
 * Pairs a folder name and a full file path with a download flag that starts false and can only be
 * turned on, through Mark.
 */
using Ionic.Zlib;
using Ionic.Zip;

public class DeliverFileInfo
{
    public DeliverFileInfo(string dir_, string path_)
    {
        dir = dir_;
        path = path_;
        _needToDownload = false;
    }

    public void Mark()
    {
        _needToDownload = true;
    }

    public bool isMarked()
    {
        return _needToDownload;
    }

    public string dir;      //< フォルダ名
    public string path;     //< ファイル名(フルパス)
    private bool _needToDownload;   //< ダウンロードが必要か？
}
