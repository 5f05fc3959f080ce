/*
 * Binds a Java writer contract with one Write method, which takes a Movie and returns nothing, as
 * the JNI signature ending in "Movie;)V" shows.
 */
using System;
using Android.Runtime;

namespace Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming;

[Register("com/googlecode/mp4parser/authoring/adaptivestreaming/PackageWriter", "", "Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming.IPackageWriterInvoker")]
public interface IPackageWriter : IJavaObject, IDisposable
{
    [Register("write", "(Lcom/googlecode/mp4parser/authoring/Movie;)V", "GetWrite_Lcom_googlecode_mp4parser_authoring_Movie_Handler:Com.Googlecode.Mp4parser.Authoring.Adaptivestreaming.IPackageWriterInvoker, Yasea")]
    void Write(Movie p0);
}
