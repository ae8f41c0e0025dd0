/*
 * Tests FileHelper against mocked IDirectory and IFile, so no disk is touched. Each test fixes
 * what Exists reports, calls one helper method and counts the calls the helper made. Delete and
 * create act only after an existence check agrees. CopyFile checks the source, creates the
 * target's parent directory when it is missing, and copies with overwrite. A missing source makes
 * it throw.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests
{
    [TestClass]
    public class FileHelperTest
    {
        [TestMethod]
        public void GivenMissingPath_WhenDeleteFile_ThenDoNotDeleteFile()
        {
            var path = @"c:\target";
            // Moq mocks are loose by default, so members that are not set up return defaults, and
            // an Exists that is not set up reports false.
            var file = new Mock<IFile>();
            file.Setup(f => f.Exists(path)).Returns(false);
            // The directory mock is unused here, but the constructor takes both mocks, directory
            // first and file second.
            var directory = new Mock<IDirectory>();
            var helper = new FileHelper(directory.Object, file.Object);

            helper.DeleteFile(path);

            // Times.Once also requires that the helper asks about existence exactly once per call.
            file.Verify(f => f.Exists(path), Times.Once());
            // A false Exists must stop the delete.
            file.Verify(f => f.Delete(path), Times.Never());
        }

        [TestMethod]
        public void GivenExistingPath_WhenDeleteFile_ThenDeleteFile()
        {
            var path = @"c:\target";
            var file = new Mock<IFile>();
            file.Setup(f => f.Exists(path)).Returns(true);
            var directory = new Mock<IDirectory>();
            var helper = new FileHelper(directory.Object, file.Object);

            helper.DeleteFile(path);
            
            file.Verify(f => f.Exists(path), Times.Once());
            file.Verify(f => f.Delete(path), Times.Once());
        }

        [TestMethod]
        public void GivenMissingPath_WhenDeleteDirectory_ThenDoNotDeleteDirectory()
        {
            var path = @"c:\target";
            var file = new Mock<IFile>();
            var directory = new Mock<IDirectory>();
            // Existence is checked on the directory mock here, not the file mock, so a directory
            // path is never tested as a file.
            directory.Setup(d => d.Exists(path)).Returns(false);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.DeleteDirectory(path);

            directory.Verify(d => d.Exists(path), Times.Once());
            // Verify matches exact arguments, so this counts only Delete calls with the recursive
            // flag set to true.
            directory.Verify(d => d.Delete(path, true), Times.Never());
        }

        [TestMethod]
        public void GivenExistingPath_WhenDeleteDirectory_ThenDeleteDirectory()
        {
            var path = @"c:\target";
            var file = new Mock<IFile>();
            var directory = new Mock<IDirectory>();
            directory.Setup(d => d.Exists(path)).Returns(true);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.DeleteDirectory(path);

            directory.Verify(d => d.Exists(path), Times.Once());
            // The delete is expected to be recursive, which removes the directory's contents along
            // with it.
            directory.Verify(d => d.Delete(path, true), Times.Once());
        }

        [TestMethod]
        public void GivenMissingPath_WhenCreateDirectory_ThenCreateDirectory()
        {
            var path = @"c:\target";
            var file = new Mock<IFile>();
            var directory = new Mock<IDirectory>();
            directory.Setup(d => d.Exists(path)).Returns(false);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.CreateDirectory(path);

            directory.Verify(d => d.Exists(path), Times.Once());
            // A create is expected only when Exists reported false.
            directory.Verify(d => d.CreateDirectory(path), Times.Once());
        }

        [TestMethod]
        public void GivenExistingPath_WhenCreateDirectory_ThenDoNotCreateDirectory()
        {
            var path = @"c:\target";
            var file = new Mock<IFile>();
            var directory = new Mock<IDirectory>();
            directory.Setup(d => d.Exists(path)).Returns(true);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.CreateDirectory(path);

            directory.Verify(d => d.Exists(path), Times.Once());
            directory.Verify(d => d.CreateDirectory(path), Times.Never());
        }

        [TestMethod]
        public void GivenExistingSourceAndTargetWithMissingDirectory_WhenCopyFile_ThenFileCopied()
        {
            var source = @"c:\source\file";
            var target = @"c:\target\file";
            // The helper has to take the parent directory from the target path itself, so
            // c:\target\file gives c:\target. The check and create below only match this exact
            // string.
            var targetDirectory = @"c:\target";

            var file = new Mock<IFile>();
            file.Setup(f => f.Exists(source)).Returns(true);
            var directory = new Mock<IDirectory>();
            directory.Setup(d => d.Exists(targetDirectory)).Returns(false);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.CopyFile(source, target);

            file.Verify(f => f.Exists(source), Times.Once());
            // The third argument true means overwrite, so an existing file at the target is
            // replaced rather than causing a failure.
            file.Verify(f => f.Copy(source, target, true), Times.Once());
            directory.Verify(d => d.Exists(targetDirectory), Times.Once());
            // The missing parent is created so the copy into it can succeed.
            directory.Verify(d => d.CreateDirectory(targetDirectory), Times.Once());
        }

        [TestMethod]
        public void GivenExistingSourceAndTargetWithExistingDirectory_WhenCopyFile_ThenFileCopied()
        {
            var source = @"c:\source\file";
            var target = @"c:\target\file";
            var targetDirectory = @"c:\target";

            var file = new Mock<IFile>();
            file.Setup(f => f.Exists(source)).Returns(true);
            var directory = new Mock<IDirectory>();
            directory.Setup(d => d.Exists(targetDirectory)).Returns(true);
            var helper = new FileHelper(directory.Object, file.Object);

            helper.CopyFile(source, target);

            file.Verify(f => f.Exists(source), Times.Once());
            file.Verify(f => f.Copy(source, target, true), Times.Once());
            directory.Verify(d => d.Exists(targetDirectory), Times.Once());
            // When the parent already exists, no create call is expected.
            directory.Verify(d => d.CreateDirectory(targetDirectory), Times.Never());
        }

        [TestMethod]
        public void GivenMissingSourceAndTarget_WhenCopyFile_ThenFileCopied()
        {
            var source = @"c:/source/file";
            var target = @"c:/target/file";

            var file = new Mock<IFile>();
            // Only the source is set up. Any directory Exists call would return the loose default
            // of false.
            file.Setup(f => f.Exists(source)).Returns(false);
            var directory = new Mock<IDirectory>();
            var fileHelper = new FileHelper(directory.Object, file.Object);

            // ThrowsExactly passes only when the thrown type is Exception itself; a subclass such
            // as FileNotFoundException would fail the test.
            Assert.ThrowsExactly<Exception>(() => fileHelper.CopyFile(source, target));
        }
    }
}
