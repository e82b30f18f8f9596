/*
 * Tree node describing a file or folder by its name and full path, with its child nodes and a
 * native icon handle.
 */
using System;
using System.Collections.ObjectModel;
using ThunderboltShare.View;

namespace ThunderboltShare.Controls;
public class FileSystemItem
{
    public string Name { get; set; }
    public string FullPath { get; set; }
    public bool IsFolder { get; set; }

    public ObservableCollection<FileSystemItem> Children { get; set; }

    public nint hIcon { get; set; } = 0;

    public Microsoft.UI.Xaml.Media.ImageSource? Icon
    {
        get
        {
            // A zero handle means no icon. Any other handle is converted again on each read.
            if( hIcon == 0)
            {
                return null;
            }

            return IconConverter.Main.ConvertIcon(hIcon);
        }
    }

    public FileSystemItem()
    {
        Children = new ObservableCollection<FileSystemItem>();
    }
}
