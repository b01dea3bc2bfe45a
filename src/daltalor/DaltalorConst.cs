namespace daltalor
{
    /**
     * コード共通で使用する識別情報
     */
    public static class  DaltalorConst
    {
	/** sqsdk2ライブラリに含まれるNativeAcitivityクラスの完全修飾名
	 */
	public static string	JAVA_CLASS_NAME = "com.square_zenvivel.NativeActivity";
    }
}
