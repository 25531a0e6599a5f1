/*
 * Holds one image preview entry for a memo: either a thumbnail with its display size and stored
 * bytes, or an overflow marker with its own text.
 */
using System.Windows.Media;

namespace ezmemo.Models;

public class ImagePreviewItem {
    public ImageSource Source { get; set; }
    public bool IsOverflow { get; set; }
    public string OverflowText { get; set; }

    // 썸네일 크기 속성 추가
    public double ThumbnailWidth { get; set; }
    public double ThumbnailHeight { get; set; }

    // DB 및 편집 상태 관리용 필드
    public int? ImageId { get; set; } // null이면 신규 이미지, 있으면 기존 이미지
    public byte[] RawData { get; set; } // 원본 바이너리 데이터
}
